using System;
using System.IO;
using System.Reflection;
using GameHost;
using UnityEngine;

// What a new run of the program begins with, for each test: the engine emptied and the scenes registered,
// PlayerPrefs in a new file, no server, and none of the game's static caches of an earlier run.
static class FreshStart {
	public static readonly string repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));

	public static void Begin(MenuModel menu, Action<string> output = null) {
		Environment.SetEnvironmentVariable("UNITY_RESOURCES", Path.Combine(repo, "Resources"));
		EngineHost.output = output ?? (line => { });
		EngineHost.wwwBase = null;
		Application.platformOverride = RuntimePlatform.LinuxPlayer;
		PlayerPrefs.path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
		Restart(menu);
	}

	// The program started again: PlayerPrefs and the settings stay.
	public static void Restart(MenuModel menu) {
		EngineHost.Reset();
		GlobalModel.getInstance().menuModel = menu;
		GlobalModel.getInstance().currentGame = null;
		ResourceLoaderUtils.SetOfflineMode(true);
		ResourceLoaderUtils.SetOfflineMode(false); // empties the cache of downloaded JSON
		RaceRecords.ClearCache();
		AnalyticsReporter.ResetPlayerPositions();
		Set(typeof(RaceRecords), "locallyStoredRaceRecords", null);
		Set(typeof(LobbyView), "hasChangedGameMode", false);
		SceneBuilders.RegisterAll();
	}

	static void Set(Type type, string field, object value) {
		type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
	}
}
