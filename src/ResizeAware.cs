using UnityEngine;

/// <summary>
/// Base of the layout helpers: calls OnResize when it starts and whenever the screen size changes.
/// </summary>
public abstract class ResizeAware : MonoBehaviour
{
	private int width;
	private int height;

	void Update()
	{
		if (Screen.width != width || Screen.height != height)
		{
			width = Screen.width;
			height = Screen.height;
			OnResize();
		}
	}

	public abstract void OnResize();
}
