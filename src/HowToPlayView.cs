/*
 * Shows its first child only while the menu screen is HowToPlay. HideToToPlay closes it and
 * switches the screen to GameLobby.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HowToPlayView : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (GlobalModel.getInstance().menuModel.screen == MenuModel.Screen.HowToPlay) {
			this.transform.GetChild (0).gameObject.SetActive (true);
		} else {
			this.transform.GetChild (0).gameObject.SetActive (false);
		}
	}

	public void HideToToPlay() {
		this.transform.GetChild (0).gameObject.SetActive (false);
		// Changing the screen keeps later Update calls from showing the panel again.
		GlobalModel.getInstance().menuModel.screen = MenuModel.Screen.GameLobby;
	}
}
