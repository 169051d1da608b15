using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A group of buttons (its children, named after what they select) of which one is selected:
/// the selected one is shown as not interactable.
/// </summary>
public class ToggleButtons : MonoBehaviour
{
	private bool clicked = false;
	private bool selecting = false;

	void Awake()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Button button = transform.GetChild(i).GetComponent<Button>();
			button.onClick.AddListener(delegate { Show(button); });
		}
	}

	private void Show(Button selected)
	{
		if (!selecting)
		{
			clicked = true;
		}
		for (int i = 0; i < transform.childCount; i++)
		{
			Button button = transform.GetChild(i).GetComponent<Button>();
			button.interactable = button != selected;
		}
	}

	/// <summary>
	/// Whether the player has clicked one of the buttons.
	/// </summary>
	public bool HasBeenClicked()
	{
		return clicked;
	}

	/// <summary>
	/// Selects the named button as if it were clicked (its onClick runs), without counting as the player's click.
	/// </summary>
	public void SelectButtonFromName(string name)
	{
		selecting = true;
		transform.Find(name).GetComponent<Button>().onClick.Invoke();
		selecting = false;
	}

	public void SetAvailableFromName(string name, bool available)
	{
		transform.Find(name).gameObject.SetActive(available);
	}
}
