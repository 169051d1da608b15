/*
 * Sets the Image colour's alpha every physics step, fading it from opaque to transparent.
 */
using UnityEngine;

public class FadingBlackScreen : MonoBehaviour {

	/// <summary>
	/// Starting above 1 keeps the image fully opaque for 50 steps. It then takes 100 more steps of
	/// 0.01 to reach 0.
	/// </summary>
	float alpha = 1.5f;

	public FadingBlackScreen() : base() {
	}

	public void FixedUpdate () {																									
		gameObject.GetComponent<UnityEngine.UI.Image> ().color = new Color (1f, 1f, 1f, Mathf.Min (1f, alpha));
		alpha = Mathf.Max(0f, alpha - 0.01f);																								
	}
	
}
