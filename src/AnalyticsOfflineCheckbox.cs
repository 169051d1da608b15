/*
 * Keeps a UI Toggle in step with a stored string preference about offline statistics. Awake copies
 * the stored value into the Toggle. OnEnable shows the child objects only while the menu model is
 * not online. UpdateAndSavePrefs writes the Toggle state back, saves it, and passes it on to
 * AnalyticsReporter.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class AnalyticsOfflineCheckbox : MonoBehaviour {

	void Awake() {
		string storedSetting = PlayerPrefs.GetString (PlayerPrefsKeys.AllowOfflineStats);
		bool allowStats;

		// Only a stored "false" turns stats off; case and surrounding whitespace are ignored. A
		// missing key, an empty string or any other text leaves them allowed.
		if (storedSetting != null && storedSetting.Trim().ToLowerInvariant().Equals("false")) {
			allowStats = false;
		} else {
			allowStats = true;
		}
			
		gameObject.GetComponent<Toggle>().isOn = allowStats;
	}

	void OnEnable() {
		bool isOffline = true;
		if (GlobalModel.getInstance().menuModel.online) {
			isOffline = false;
		}
		for (int i = 0; i < this.transform.childCount; ++i) {
			this.transform.GetChild (i).gameObject.SetActive (isOffline);
		}
	}


	public void UpdateAndSavePrefs() {
		bool allowStats = gameObject.GetComponent<Toggle>().isOn;

		PlayerPrefs.SetString (PlayerPrefsKeys.AllowOfflineStats, allowStats ? "true" : "false");
		Debug.Log ("Saving new offline reporting setting");

		PlayerPrefs.Save ();

		AnalyticsReporter.SetAllowedToReport (allowStats ? AnalyticsReporter.AllowedToReport.Yes : AnalyticsReporter.AllowedToReport.No);
		Debug.Log("New statistics offline setting: "+allowStats);
	}

	public void ToggleStatisticsAllowed() {
		UpdateAndSavePrefs ();
	}

	/// <summary>
	/// The Toggle is set first because UpdateAndSavePrefs reads the new value back from it.
	/// </summary>
	public void SetStatisticsAllowed(bool newValue) {
		gameObject.GetComponent<Toggle>().isOn = newValue;
		UpdateAndSavePrefs ();
	}

}
