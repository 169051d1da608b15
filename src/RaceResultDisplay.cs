using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Shows a list of race results, fastest first, in the Text of its GameObject.
/// </summary>
public class RaceResultDisplay : MonoBehaviour
{
	public List<RaceResult> currentResults;

	/// <summary>
	/// Shows the results (null clears the display). Entries also in newResults are marked as new, the entry of the
	/// race path's owner is marked as the trail; positions and lap times are shown when asked for, the stats when given.
	/// </summary>
	public void ShowRaceResults(List<RaceResult> results, List<RaceResult> newResults, GameStats stats, RacePath racePath, bool showPositions, bool showLapTimes)
	{
		currentResults = results;
		string text = string.Empty;
		if (results != null)
		{
			List<RaceResult> sorted = new List<RaceResult>(results);
			RaceResult.Sort(sorted);
			for (int i = 0; i < sorted.Count; i++)
			{
				RaceResult result = sorted[i];
				text += (showPositions ? (i + 1) + ". " : string.Empty) + result.username + "  " + result.totalTime.ToString("0.00");
				if (newResults != null && newResults.Contains(result))
				{
					text += "  NEW";
				}
				if (racePath != null && result.username == racePath.username && result.totalTime.ToString("0.00") == racePath.totalTime.ToString("0.00"))
				{
					text += "  (trail)";
				}
				if (showLapTimes)
				{
					foreach (float lap in result.lapTimes)
					{
						text += "\n   lap " + lap.ToString("0.00");
					}
				}
				text += "\n";
			}
			if (stats != null)
			{
				text += "Fuel used: " + (int)stats.fuel + "  Ships lost: " + stats.livesLost + "\n";
			}
		}
		GetComponent<Text>().text = text;
	}
}
