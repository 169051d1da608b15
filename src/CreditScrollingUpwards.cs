/*
 * Moves a RectTransform steadily upward from the Y position it had at Start.
 */
using UnityEngine;

public class CreditScrollingUpwards : MonoBehaviour {

	private float originalYPosition;
	private float offset;

	// Use this for initialization
	void Start () {
		RectTransform transform = this.gameObject.transform as RectTransform;
		originalYPosition = transform.localPosition.y;
	}

	void FixedUpdate () {
		// The offset grows by 0.25 each physics step. At Unity's default fixed step of 0.02 s,
		// that is 12.5 units per second.
		offset = offset + 0.25f;
		RectTransform transform = this.gameObject.transform as RectTransform;
		transform.localPosition = new Vector3 (transform.localPosition.x, offset + originalYPosition, 0f);
	}
}
