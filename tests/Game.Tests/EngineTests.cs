using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in under the game's own code.
public class EngineTests {
	[Fact]
	public void RaceRecordKeptInPlayerPrefsIsThereAgainAfterReloadFromFile() {
		string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		// Clearing the private static cache forces the next read to go through PlayerPrefs.
		FieldInfo cache = typeof(RaceRecords).GetField("locallyStoredRaceRecords", BindingFlags.NonPublic | BindingFlags.Static);
		try {
			PlayerPrefs.path = file;
			cache.SetValue(null, null);
			RaceResult record = new RaceResult { username = "ann", totalTime = 42.5f, gameVersion = "1.0" };
			record.lapTimes.Add(20f);
			record.lapTimes.Add(22.5f);
			// The temp file is new, so level-7 has no record yet and this one counts as new.
			Assert.True(RaceRecords.CheckAndRegisterIfNewRaceRecord("level-7", record));
			PlayerPrefs.Save();

			PlayerPrefs.path = file; // drops what PlayerPrefs holds: the next read is from the file
			cache.SetValue(null, null); // as at a new start of the game
			RaceResult again = RaceRecords.GetLocalRaceRecord("level-7");

			Assert.Equal("ann", again.username);
			Assert.Equal(42.5f, again.totalTime);
			Assert.Equal(new[] { 20f, 22.5f }, again.lapTimes);
			// A level with no stored record gives null.
			Assert.Null(RaceRecords.GetLevelWorldRecord("level-8", true));
		} finally {
			// Resets the cache and PlayerPrefs so later tests do not see this file or its record.
			cache.SetValue(null, null);
			PlayerPrefs.path = null;
			File.Delete(file);
		}
	}
}
