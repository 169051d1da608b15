using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

/// <summary>
/// Keeps track of world records and stores the local ones in the player preferences.
/// </summary>
public class RaceRecords : MonoBehaviour
{
	/// <summary>
	/// Null until first read; GetRaceRecords loads it from PlayerPrefs on demand.
	/// </summary>
	private static Dictionary<string, RaceResult> locallyStoredRaceRecords = null;
	private static Dictionary<string, List<RaceResult>> worldRecords = new Dictionary<string, List<RaceResult>>();
	private static Dictionary<string, RacePath> racePaths = new Dictionary<string, RacePath>();

	private static bool enableRacePathVisualisation = true;

	private static bool needsInitializationFromPreferences = true;

	public static void SetRacePath(string levelId, RacePath bestRacePath)
	{
		Debug.Log ("Updated race path for leve: " + levelId);
		racePaths [levelId] = bestRacePath;
	}

	/// <summary>
	/// Reads the preference once. An empty value keeps true; bool.TryParse writes false on failure,
	/// so any value other than "true"/"false" (any case) turns the path off.
	/// </summary>
	public static bool IsRacePathVisualisationEnabled () {
		if (needsInitializationFromPreferences) {
			string playerPrefsValue = PlayerPrefs.GetString (PlayerPrefsKeys.EnableRacePathDisplay, string.Empty);
			if (playerPrefsValue.Length == 0) {
					enableRacePathVisualisation = true;
			}
			else {
				enableRacePathVisualisation = true;
				bool.TryParse (playerPrefsValue, out enableRacePathVisualisation);
			}
			needsInitializationFromPreferences = false;
		}
		return enableRacePathVisualisation;
	}

	/// <summary>
	/// Marks the flag as loaded so a later read does not overwrite it from the preference.
	/// </summary>
	public static void SetRacePathVisualisationEnabled (bool newState) {
		enableRacePathVisualisation = newState;
		needsInitializationFromPreferences = false;
		PlayerPrefs.SetString (PlayerPrefsKeys.EnableRacePathDisplay, newState.ToString ());
	}

	public static RacePath GetRacePath ( string levelId ) {
		if ( racePaths.ContainsKey (levelId) ) {
			Debug.Log ("Found a race path for level: " + levelId);
			return racePaths [levelId];
		} else {
			Debug.Log ("Found no race path for level: " + levelId );
		}
		return null;
	}

	/// <summary>
	/// Clears only world records; local records and race paths stay.
	/// </summary>
	public static void ClearCache()
	{
		worldRecords = new Dictionary<string, List<RaceResult>>();
	}

	/// <summary>
	/// Gets the world record for the specified level.
	/// </summary>
	/// <returns> The level world record.</returns>
	/// <param name="levelId"> Level ID</param>
	/// <param name="online"> Use only online records</param>
	public static RaceResult GetLevelWorldRecord ( string levelId, bool online ) {
		return GetBestResultInList (GetLevelRecords (levelId, online));
	}

	/// <summary>
	/// Sorts a copy so the cached list keeps its order; a null or empty list gives null.
	/// </summary>
	private static RaceResult GetBestResultInList (List<RaceResult> list) {
		List<RaceResult> records = new List<RaceResult>();
		if (list != null) {
			records.AddRange(list);
		}
		RaceResult.Sort(records);
		if ( records.Count > 0) {
			return records[0];
		}
		return null;
	}

	/// <summary>
	/// Gets the level records by providing the level id.
	/// In case using only online records (option online set to true),
	/// the returned records will not contain stored local result.
	/// </summary>
	/// <returns>A list containing the race results. In case there are no records synced for the level, returns null.</returns>
	/// <param name="levelId">Level identifier.</param>
	/// <param name="online">If set to <c>true</c> only online records will be returned.</param>
	public static List<RaceResult> GetLevelRecords (string levelId, bool online) {
		// The returned list is the cached one, so a caller's changes also change the cache.
		List<RaceResult> records = GetLevelRecordsInternal (levelId);
		
		if (!online) {
			// Offline, an empty list is cached so the local record can be merged into it.
			if ( records == null ) {
				records = new List<RaceResult> ();
				worldRecords.Add (levelId, records);
			}
			
			RaceResult localRecord = GetLocalRaceRecord (levelId);
			if ( localRecord != null ) {
				CacheLocalResult(levelId, localRecord);
			}
		}
		return records;
	}

	private static List<RaceResult> GetLevelRecordsInternal (string levelId) {
		List<RaceResult> records = null;
		if (worldRecords.TryGetValue (levelId, out records)) {
			return records;
		}
		// no records found
		return null;
	} 

	public static void SetLoadedRecords (string levelId, List<RaceResult> records ) {
		worldRecords [levelId] = records;
	}

	/// <summary>
	/// Keeps one entry per username: adds when absent, and replaces when the new time is equal or
	/// faster. Returns false when no list is cached for the level.
	/// </summary>
	private static bool CacheLocalResult ( string levelId, RaceResult raceTime ) {
		List<RaceResult> records = GetLevelRecordsInternal (levelId);
		if (records != null ) {
			RaceResult found = records.Find (record => raceTime.username.Equals (record.username) );
			if ( found == null ) {
				records.Add ( raceTime );
				return true;
			}
			
			if ( found.totalTime >= raceTime.totalTime ) {
				records.Remove (found);
				records.Add (raceTime);
				return true;
			}
		}
		return false;
	}

	/*
	 * Assumes the general multiplayer global model is used
	 */
	public static bool CheckAndRegisterIfNewRaceRecord ( string levelId, RaceResult raceTime ) {
		// Caching comes before the local comparison, so the world list is updated even when the
		// local best is not beaten.
		bool recordAdded = RaceRecords.CacheLocalResult (levelId, raceTime);
		
		RaceResult currentResult = RaceRecords.GetLocalRaceRecord (levelId);
		
		// Only a strictly faster time replaces the stored local best, and the whole local map is
		// then rewritten.
		if (currentResult == null || currentResult.totalTime > raceTime.totalTime) {
			RaceRecords.GetRaceRecords () [levelId] = raceTime;
			RaceRecords.SaveLocalRaceRecords ();
			return true;
		}
		
		// no local improvement, might still have a sync
		if (GlobalModel.getInstance ().menuModel.online) {
			return recordAdded;
		}
		
		return false;
	}

	/// <summary>
	/// Returns the local storage state race record
	/// </summary>
	/// <param name="levelId">Level identifier.</param>
	public static RaceResult GetLocalRaceRecord (string levelId)
	{
		Dictionary<string, RaceResult> records = RaceRecords.GetRaceRecords ();
		if (records.ContainsKey (levelId)) {
			return records [levelId];
		}
		return null;
	}

	private static Dictionary<string, RaceResult> GetRaceRecords ()
	{
		if (locallyStoredRaceRecords == null)
		{
			locallyStoredRaceRecords = LoadLocalRaceRecords();
		}
		return locallyStoredRaceRecords;
	}

	private static Dictionary<string, RaceResult> LoadLocalRaceRecords ()
	{
		// All levels are stored as one JSON object keyed by level id; a missing key reads as an
		// empty string.
		string jsonString = PlayerPrefs.GetString (PlayerPrefsKeys.LocalRaceRecords);
		Dictionary<string, RaceResult> records = new Dictionary<string, RaceResult> ();
		if (jsonString == null || jsonString.Length == 0)
		{
			return records;
		}
		
		Dictionary<string, System.Object> dictionary = Json.Deserialize(jsonString) as Dictionary<string, System.Object>;
		
		foreach (string key in dictionary.Keys)
		{
			Dictionary<string, System.Object> recordedRace = (Dictionary<string, System.Object>)dictionary [key];
			records [key] = RaceResult.FromDictionary (recordedRace);
		}
		return records;
	}

	private static void SaveLocalRaceRecords ()
	{
		if (locallyStoredRaceRecords == null) {
			Debug.LogError ("Trying to save records without having loaded them first!");
			return;
		}
		
		Dictionary<string, System.Object> races = new Dictionary<string, System.Object> ();
		
		foreach (string key in locallyStoredRaceRecords.Keys) {
			RaceResult currentRace = locallyStoredRaceRecords [key];
			races [key] = currentRace.ToDictionary ();
		}
		
		string jsonString = Json.Serialize (races);
		PlayerPrefs.SetString (PlayerPrefsKeys.LocalRaceRecords, jsonString);
		Debug.Log("Saved local records!");
	}

}
