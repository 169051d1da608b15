/*
 * Holds one race run's result, converts it to and from the loosely typed dictionaries used for
 * JSON storage, orders results by total time and compares them by value. FromDictionary tolerates
 * missing keys and an older key naming by falling back to defaults. ToDictionary fills in the
 * running version number when none is set.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class RaceResult
{
	public string username;
	public List<float> lapTimes = new List<float> ();
	public float totalTime;
	public string gameVersion; 
	public float fuel;
	public int livesLost;

	public Dictionary<string, System.Object> ToDictionary () {

		Dictionary<string, System.Object> races = new Dictionary<string, System.Object> ();
		List<System.Object> laps = new List<System.Object>();
		foreach (float lap in lapTimes) {
			laps.Add(lap);
		}
		
		races ["fuel"] = fuel;
		races ["livesLost"] = livesLost;
		races ["totalTime"] = totalTime;
		races ["lapTimes"] = lapTimes;
		races ["username"] = username;
		// A missing gameVersion is stamped with the running version.
		races ["gameVersion"] = gameVersion != null ? gameVersion : GameConstants.GetVersionNumber();
		return races;
	}

	public static RaceResult FromDictionary (Dictionary<string, System.Object> d)
	{
		RaceResult race = new RaceResult ();
		
		race.fuel = MiniJsonHelper.ReadObjectToFloat ( GetWithDefault (d, "fuel", "fuel", 0.0) );
		// The stored value is unboxed as long before narrowing to int, so the default is a boxed
		// long as well.
		race.livesLost = (int)(long)GetWithDefault (d, "livesLost", "livesLost", (long) 0);
		// A missing total time defaults to double.MaxValue rather than 0.
		race.totalTime = MiniJsonHelper.ReadObjectToFloat ( GetWithDefault (d, "totalTime", "totalRaceRecord", double.MaxValue) );
		race.username = (string)GetWithDefault (d, "username", "username", "unknown");
		race.gameVersion = (string)GetWithDefault (d, "gameVersion", "gameVersion", "unknown");
		
		List<System.Object> laps = (List<System.Object>)GetWithDefault (d, "lapTimes", "recordRaceLapTimes", new List<System.Object>());
		foreach (System.Object lap in laps) {
			race.lapTimes.Add (MiniJsonHelper.ReadObjectToFloat (lap));
		}
		
		return race;
	}

	/// <summary>
	/// Looks up the older key first, so when a dictionary holds both names the older entry is used;
	/// with neither, defaultValue is returned.
	/// </summary>
	static object GetWithDefault ( Dictionary<string, System.Object> d, string preferedName, string oldName, object defaultValue ) {
		if ( d.ContainsKey ( oldName ) ) {
			return d[oldName];
		}
		
		if ( d.ContainsKey (preferedName)) {
			return d[preferedName];
		}
		return defaultValue;
	}

	/// <summary>
	/// Sorts in place, fastest totalTime first.
	/// </summary>
	public static void Sort ( List< RaceResult > results ) {
		results.Sort ( delegate (RaceResult x, RaceResult y)
		              {
			return x.totalTime.CompareTo (y.totalTime);
		});
	}

	public override bool Equals (object obj)
	{
		RaceResult other = obj as RaceResult;
		if ( other != null) {
			return Equals (other);
		}
		return false;
	}

	public bool Equals (RaceResult o) {

		if ( o == null ) {
			return false;
		}

		if ( o == this ) {
			return true;
		}

		// Times and fuel count as equal within 0.01; username must match exactly, and two nulls
		// count as equal.
		return SafeEquals (username, o.username) && 
			Mathf.Abs (totalTime - o.totalTime) < 0.01 && 
			Mathf.Abs (fuel - o.fuel) < 0.01 && 
			livesLost.Equals (o.livesLost);
	}

	/// <summary>
	/// Consistent with Equals: equal results share a username, and when it is null they also share
	/// livesLost.
	/// </summary>
	public override int GetHashCode () {
		if ( username == null ) {
			return livesLost;
		}
		return username.GetHashCode();
	}

	public void Log () {
		Debug.Log ("username=" + username + " totalTime=" + totalTime + " gameVersion=" + gameVersion + " fuel=" + fuel + " livesLost=" + livesLost );
	}

	private static bool SafeEquals ( string s1, string s2) {
		if ( s1 == null) {
			return s2 == null;
		}
		return s1.Equals (s2);
	}

}
