/*
 * Each frame this moves a RawImage's half-height UV window up and down, following a cosine of
 * elapsed time.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoScrollUVRect : MonoBehaviour {

	void Update () {
		RawImage rawImage = this.gameObject.GetComponent<RawImage>();
		// 1 - cos gives 0..2, so the value before clamping runs from -0.05 to 1.05. After clamping
		// and halving, yoffset stays in 0..0.5 and the window never leaves the texture.
		float yoffset = (float)(0.5*Mathf.Clamp01 (-0.05f + 0.55f * (1f - Mathf.Cos (Time.time))));
		rawImage.uvRect = Rect.MinMaxRect (0f, yoffset, 1f, yoffset + 0.5f);
	}
}
