/*
 * On resize, shows the tall object if width is below height, else the wide one, so a square screen
 * counts as wide.
 */
using UnityEngine;

public class TallOrWideModeLevelSelected : ResizeAware {
	
	public GameObject tallModeObject;
	public GameObject wideModeObject;
	
	override public void OnResize() {
		bool isTall = Screen.width < Screen.height;
		
		tallModeObject.SetActive(isTall);
		wideModeObject.SetActive(!isTall);
	}
}
