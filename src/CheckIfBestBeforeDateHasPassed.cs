/*
 * On start, this shows a message canvas if the configured expiry month has begun. Otherwise it
 * loads the CreateNetworkService scene. Pressing Return, Escape or Space, or calling
 * ContinueToMainMenu, also loads that scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class CheckIfBestBeforeDateHasPassed : MonoBehaviour {

	public Canvas showMessage;

	public int expiryYear;
	public int expiryMonth;

	void Start () {
		System.DateTime today = System.DateTime.Today;

		// A zero or negative year or month turns the check off. The comparison uses the first day
		// of the expiry month, so the message appears from that day on.
		if (expiryYear > 0 && expiryMonth > 0 && today.CompareTo(new System.DateTime(expiryYear,expiryMonth,1)) >= 0) {
			showMessage.gameObject.SetActive (true);
		} else {
			SceneManager.LoadSceneAsync ("CreateNetworkService");
		}
	}

	void Update () {
		if (Input.GetKeyUp (KeyCode.Return) || Input.GetKeyUp (KeyCode.Escape) || Input.GetKeyUp (KeyCode.Space)) {
			ContinueToMainMenu ();
		}
	}

	public void ContinueToMainMenu() {
		SceneManager.LoadSceneAsync ("CreateNetworkService");
	}

}
