/*
 * Scales X and Y by scaleFactor once, on Awake, only when the screen exceeds both minimums.
 */
using UnityEngine;

public class ScaleXYTimesNIfLargeScreen : MonoBehaviour {

	/// <summary>
	/// The int.MaxValue defaults keep scaling off until both minimums are set.
	/// </summary>
	public int minWidth = int.MaxValue;
	public int minHeight = int.MaxValue;
	public float scaleFactor = 1f;

	void Awake () {
		if (Screen.width > minWidth && Screen.height > minHeight) 
		{
			Debug.Log("Scaling up! Screen is: "+Screen.width+" x "+Screen.height);
			transform.localScale = new Vector3(scaleFactor, scaleFactor, 1f);
		}
	}

}
