using System;
using System.IO;
using System.Reflection;
using GameHost;
using UnityEngine;
using UnityEngine.UI;

// A test of the game as a new run of the program begins it: the engine emptied and the scenes registered,
// PlayerPrefs in a new file, no server, and none of the game's static caches of an earlier run. It then
// drives the host with typed commands, as a player does.
public abstract class GameTest : IDisposable {
	/// <summary>
	/// Five directories up from the build output directory is the repository root; Resources and
	/// the stub server data are found from it.
	/// </summary>
	public static readonly string repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
	protected MenuModel menu;

	protected GameTest(Action<string> output = null) {
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", Path.Combine(repo, "Resources"));
		// With no output given, engine lines are dropped rather than written anywhere.
		EngineHost.output = output ?? (line => { });
		EngineHost.wwwBase = null;
		Application.platformOverride = RuntimePlatform.LinuxPlayer;
		// A new prefs file for each test instance, so no test sees settings another one saved;
		// Dispose deletes it.
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		Restart();
	}

	public virtual void Dispose() {
		File.Delete(PlayerPrefs.path);
	}

	// The program started again: PlayerPrefs and the settings stay.
	protected void Restart() {
		EngineHost.Reset();
		GlobalModel.getInstance().menuModel = menu = new MenuModel();
		GlobalModel.getInstance().currentGame = null;
		ResourceLoaderUtils.SetOfflineMode(true);
		ResourceLoaderUtils.SetOfflineMode(false); // empties the cache of downloaded JSON
		RaceRecords.ClearCache();
		AnalyticsReporter.ResetPlayerPositions();
		// The field is private and static, so it is cleared by reflection; without this, records
		// from an earlier test would show in the lobby.
		Set(typeof(RaceRecords), "locallyStoredRaceRecords", null);
		Set(typeof(LobbyView), "hasChangedGameMode", false);
		SceneBuilders.RegisterAll();
	}

	static void Set(Type type, string field, object value) {
		// A renamed field makes GetField return null and this line throw, so every test fails in
		// Restart.
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}

	protected static void Run(params string[] commands) {
		foreach (string command in commands) {
			Program.Run(command);
		}
	}

	protected static string Text(string name) {
		return Program.Find(name).GetComponent<Text>().text;
	}

	// From the logo screen's play button to offline play: the level selector.
	protected static void ToLevelSelector() {
		EngineHost.Start("CreateNetworkService");
		Run("frames 2", "click PlayButton", "frames 2", "click PlayOfflineButton", "frames 2");
	}

	// From the level selector to the lobby of Twin Caves (a dogfight) or Canyon Run (a race).
	protected static void ToLobby(bool twinCaves) {
		if (twinCaves) {
			Run("axis HorizontalA -1", "frames 1", "axis HorizontalA 0", "frames 10", "axis ThrustA 1", "frames 1", "axis ThrustA 0", "frames 20");
		} else {
			Run("click Thumbnail", "frames 1", "click Thumbnail", "frames 20");
		}
	}
}
