/*
 * A static flag shared by every instance decides whether the first child, the dialog, is shown.
 * AskToQuit stops the music and raises the flag, ReturnToGame resumes the music and clears it, and
 * Update applies the flag every frame.
 */
using UnityEngine;

public class ExitGameDialogBox : MonoBehaviour {

	static bool ShowExitGameDialogBox = false;

	public ExitGameDialogBox() {
	}

	void Update () {
		if (this.gameObject.transform.childCount > 0 && this.gameObject.transform.GetChild (0) != null) {
			this.gameObject.transform.GetChild (0).gameObject.SetActive (ShowExitGameDialogBox);
		}
	}

	public void ExitGameImmediately() {
		if (GlobalModel.getInstance ().menuModel.networkSession != null) {
			// The network disconnect happens only when the menu model has a network session.
			Network.Disconnect ();
		}
		Application.Quit ();
	}

	public void ReturnToGame() {
		Music.GetInstance().ResumeMusic();
		ShowExitGameDialogBox = false;
	}

	public static void AskToQuit() {
		Music.GetInstance().StopMusic ();
		ShowExitGameDialogBox = true;
	}

}
