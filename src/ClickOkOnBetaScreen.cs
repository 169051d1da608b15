/*
 * Hides its own object each frame once today is past a fixed cutoff. ContinueToGame hides both
 * this object and its parent, then loads CreateNetworkService.
 */
using UnityEngine;

public class ClickOkOnBetaScreen : MonoBehaviour {

	void Update () {
		if (System.DateTime.Today.CompareTo (new System.DateTime(2015,12,31)) > 0) {
			gameObject.SetActive (false);
		}
	}

	public void ContinueToGame() {
		gameObject.transform.parent.gameObject.SetActive (false);
		gameObject.SetActive (false);
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync ("CreateNetworkService");
	}

}
