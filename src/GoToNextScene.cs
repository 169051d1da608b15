/*
 * On its first frame, enlarges a window below 1024x768, starts loading the WarningIfOldVersion
 * scene and disables itself.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GoToNextScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Keeps a running minimum width: each resolution of at least 1024x768 that is narrower
		// than the current pick replaces it.
		Resolution maxAllowed = Screen.currentResolution;
		foreach (Resolution res in Screen.resolutions) {
			if (res.width >= 1024 && res.height >= 768 && res.width < maxAllowed.width) {
				maxAllowed = res;
			}
		}
		if (Screen.width < 1024 || Screen.height < 768) {
			Screen.SetResolution (maxAllowed.width, maxAllowed.height, Screen.fullScreen);
		}
		SceneManager.LoadSceneAsync ("WarningIfOldVersion");
		enabled = false;
	}
}
