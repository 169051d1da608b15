/*
 * Each frame this sizes the RectTransform to a fixed aspect ratio, made larger than the screen by
 * a pixel margin.
 */
using UnityEngine;
using UnityEngine.UI;

public class FitOnScreenGivenAspect : MonoBehaviour {

	public float aspectX;
	public float aspectY;

	public float overshootScreenSizePixels = 20f;

	void Update () {
		RectTransform transform = this.gameObject.transform as RectTransform;
		float screenAspect = 1f * Screen.width / Screen.height;
		float desiredAspect = aspectX / aspectY;

		// If the screen is wider than the target ratio, height is the limit. For example, a
		// 1920x1080 screen with a 4:3 target gives a height of 1080+20=1100 and a width of about
		// 1466.7. Otherwise the width becomes Screen.width plus the margin and the height follows
		// from the ratio.
		if (screenAspect > desiredAspect) {
			transform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, Screen.height + overshootScreenSizePixels);
			transform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, desiredAspect * (Screen.height + overshootScreenSizePixels));
		} else {
			transform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, (1f/desiredAspect) * (Screen.width + overshootScreenSizePixels));
			transform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, Screen.width + overshootScreenSizePixels);
		}
	}
}
