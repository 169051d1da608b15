/*
 * Moves keyboard focus between UI controls. Tab moves the selection from the selected Selectable
 * to the one below it. SetFocus selects a control through the static EventSystem captured in
 * Awake, so it works only after an instance has awoken.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUIEventSystem : TouchFriendlyEventSystem {

	private static EventSystem eventSystem;

	void Awake () {
		eventSystem = GetComponent<EventSystem> ();
		base.Awake ();
	}


	
	void Update () {

		if (Input.GetKeyDown (KeyCode.Tab) && eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.GetComponent<Selectable> () != null) {
			UnityEngine.UI.Selectable selectable  = eventSystem.currentSelectedGameObject.GetComponent<Selectable> ().FindSelectableOnDown ();
			if (selectable != null) {
				SetFocus (selectable);
			}
		}
	}
		
	public static void SetFocus (UnityEngine.UI.Selectable selectable) {
		UnityEngine.UI.InputField inputField = selectable.GetComponent<InputField>();
		if (inputField != null) {
			// Open up keyboard in Android with correct content
			inputField.OnPointerClick(new PointerEventData(eventSystem));
		}
		eventSystem.SetSelectedGameObject (selectable.gameObject, new BaseEventData(eventSystem));
	}

}
