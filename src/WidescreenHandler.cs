/*
 * On each resize, widens a side panel in proportion to the square of the screen's aspect ratio and
 * hides its image below about 1.337.
 */
using UnityEngine;
using UnityEngine.UI;

public class WidescreenHandler : ResizeAware {
	public bool left;
	public float size;
	
	override public void OnResize() {
		float ratio = (float)Screen.width / Screen.height;
		// Size 0.1 at 16:9 (ratio about 1.778) gives an anchor of about 0.316.
		float s = size * ratio * ratio;
		
		if (left) {
			GetComponent<RectTransform>().anchorMax = new Vector2(s, 1);
		} else {
			GetComponent<RectTransform>().anchorMin = new Vector2(1 - s, 0);
		}
			
		if (ratio < 1.3366666666666667) {
			GetComponent<Image>().enabled = false;	
		} else {
			GetComponent<Image>().enabled = true;	
		}
	}
}
