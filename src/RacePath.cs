using System.Collections.Generic;

/// <summary>
/// The path flown in the best race of a level, to be shown as a trail in the next race.
/// path: '.'-separated integers, four per point: x and y change, heading and time change in 1/100 s
/// (as AnalyticsReporter writes it and decodePlayerPath reads it).
/// </summary>
public class RacePath
{
	public string username;
	public float totalTime;
	public string path;

	/// <summary>
	/// Reads the race path answer of the server: {"username": ..., "totalTime": ..., "path": ...}.
	/// </summary>
	public static RacePath FromDictionary(Dictionary<string, object> d)
	{
		RacePath racePath = new RacePath();
		racePath.username = d["username"] as string;
		racePath.totalTime = MiniJsonHelper.ReadObjectToFloat(d["totalTime"]);
		racePath.path = d["path"] as string;
		return racePath;
	}
}
