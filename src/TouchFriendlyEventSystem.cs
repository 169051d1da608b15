/*
 * Touchable marks itself touched while a pointer is over it and clears the mark on exit or
 * release. TouchFriendlyEventSystem chooses between the standalone and touch input modules at
 * Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Touchable : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerUpHandler {
	public bool touched = false;

	public void OnPointerEnter(PointerEventData eventData) {
		touched = true;
	}

	public void OnPointerExit(PointerEventData eventData) {
		touched = false;
	}

	public void OnPointerUp(PointerEventData eventData) {
		touched = false;
	}

}
	
public class TouchFriendlyEventSystem : MonoBehaviour {

	/// <summary>
	/// On touch platforms, the standalone module is turned off and the touch module is forced
	/// active. Elsewhere, only the touch module is turned off.
	/// </summary>
	public void Awake () {
		if (PlatformUtil.HasTouchControls()) {
			this.GetComponent<StandaloneInputModule>().enabled = false;
			this.GetComponent<TouchInputModule>().forceModuleActive = true;
		} else {
			this.GetComponent<TouchInputModule> ().enabled = false;
		}		
	}

}
