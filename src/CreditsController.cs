/*
 * Handles the credits screen. It loads the Credits or Menu scene, and Escape returns to Menu.
 * ResetGameControls reports the reset, copies a fixed set of PlayerPrefs keys out, wipes every
 * PlayerPrefs entry, writes those keys back, and returns to the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CreditsController : MonoBehaviour {

	public void GoToCreditsScreen() {
		SceneManager.LoadScene ("Credits");
	}

	public void ExitToMainMenu() {
		SceneManager.LoadScene ("Menu");
	}

	public void Update() {
		if (Input.GetKeyUp (KeyCode.Escape)) {
			// Polled every frame, so releasing Escape on this screen always loads the Menu scene.
			ExitToMainMenu ();
		}
	}

	public void ResetGameControls() {
		Debug.Log ("Resetting player controls!");
		// The reset is reported before any preference is deleted.
		AnalyticsReporter.ReportPlayerControlsReset ();

		// Save our preferences so that the playerId, etc. does not change
		string allowOfflineStats = PlayerPrefs.GetString (PlayerPrefsKeys.AllowOfflineStats);
		string enableInGameMusic = PlayerPrefs.GetString (PlayerPrefsKeys.EnableInGameMusic);
		string installationReported = PlayerPrefs.GetString (PlayerPrefsKeys.InstallationReported);
		string lastProgramExit = PlayerPrefs.GetString (PlayerPrefsKeys.LastProgramExit);
		string lastProgramExitReported = PlayerPrefs.GetString (PlayerPrefsKeys.LastProgramExitReported);
		// A missing launch counter is read as 0 and later written back as 0.
		int programLaunchCounter = PlayerPrefs.GetInt (PlayerPrefsKeys.ProgramLaunchCounter, 0);
		string userLastEmailUsed = PlayerPrefs.GetString (PlayerPrefsKeys.UserLastEmailUsed);
		string localRaceRecords = PlayerPrefs.GetString (PlayerPrefsKeys.LocalRaceRecords);
		string deviceCookie = PlayerPrefs.GetString (PlayerPrefsKeys.DeviceCookie);
		string enableRacePathDisplay = PlayerPrefs.GetString (PlayerPrefsKeys.EnableRacePathDisplay);

		// DeleteAll removes every key, including any key not captured above. Save then stores the
		// emptied state before the restore begins.
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.Save ();

		// Restore our preferences so that the playerId, etc. does not change
		if (allowOfflineStats != null && allowOfflineStats.Length > 0) {
			// Each string is written back only if it was non-empty, so a key that was missing
			// before the reset stays missing and is not created as an empty string.
			PlayerPrefs.SetString (PlayerPrefsKeys.AllowOfflineStats, allowOfflineStats);
		}
		if (enableInGameMusic != null && enableInGameMusic.Length > 0) {
			PlayerPrefs.SetString (PlayerPrefsKeys.EnableInGameMusic, enableInGameMusic);
		}
		if (installationReported != null && installationReported.Length > 0) {
			PlayerPrefs.SetString (PlayerPrefsKeys.InstallationReported, installationReported);
		}
		if (lastProgramExit != null && lastProgramExit.Length > 0) {
			PlayerPrefs.SetString (PlayerPrefsKeys.LastProgramExit, lastProgramExit);
		}
		if (lastProgramExitReported != null && lastProgramExitReported.Length > 0) {
			PlayerPrefs.SetString (PlayerPrefsKeys.LastProgramExitReported, lastProgramExitReported);
		}
		// Unlike the strings, the counter is always written, even when it is 0.
		PlayerPrefs.SetInt (PlayerPrefsKeys.ProgramLaunchCounter, programLaunchCounter);
		if (userLastEmailUsed != null && userLastEmailUsed.Length > 0) {
			PlayerPrefs.SetString (PlayerPrefsKeys.UserLastEmailUsed, userLastEmailUsed);
		}
		if (localRaceRecords != null && localRaceRecords.Length > 0) {
			PlayerPrefs.SetString (PlayerPrefsKeys.LocalRaceRecords, localRaceRecords);
		}
		if (deviceCookie != null && deviceCookie.Length > 0) {
			PlayerPrefs.SetString (PlayerPrefsKeys.DeviceCookie, deviceCookie);
		}
		if (enableRacePathDisplay != null && enableRacePathDisplay.Length > 0) {
			PlayerPrefs.SetString (PlayerPrefsKeys.EnableRacePathDisplay, enableRacePathDisplay);
		}

		PlayerPrefs.Save ();

		// Runs after the final Save, so the restored values are stored before the scene changes.
		ExitToMainMenu ();
	}
}
