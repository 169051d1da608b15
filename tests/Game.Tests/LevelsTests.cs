/*
 * Drives the level selector and lobby with typed host commands, starting from the offline level
 * selector each test reaches in its constructor. Further tests check screen layout, number
 * parsing, level rules and race result text directly against loaded resources and components. Axis
 * commands act as pulses: a value, one frame, then zero and some frames, so the selector moves a
 * single step. Load reads a level's JSON without going through the lobby, and the ground check
 * reads the level's two textures pixel by pixel.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GameHost;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The level selector, the lobby and their layout helpers, played through the host; then the level rules and data.
public class LevelsTests : GameTest {
	/// <summary>
	/// Every test here begins on the offline level selector, where Canyon Run is the selected
	/// level.
	/// </summary>
	public LevelsTests() {
		ToLevelSelector();
	}

	/// <summary>
	/// An ArgumentException from Program.Find counts as not shown, the same as a null result, so a
	/// test can assert that an object is absent without catching the exception itself.
	/// </summary>
	static bool Shown(string name) {
		try {
			return Program.Find(name) != null;
		} catch (ArgumentException) {
			return false;
		}
	}

	[Fact]
	public void LevelSelectorMovesWithTheAxesAndAClickOnTheSelectedLevelLaunchesIt() {
		Assert.Equal(MenuModel.Screen.LevelSelector, menu.screen);
		Assert.Equal("Canyon Run", Text("SelectedLevelName"));
		// A single left pulse moves the selection one level; the ten frames pass before the
		// selected name is read.
		Run("axis HorizontalA -1", "frames 1", "axis HorizontalA 0", "frames 10");
		Assert.Equal("Twin Caves", Text("SelectedLevelName"));
		// Moving down lands in the Race row, so the check reads the row of the selected thumbnail
		// rather than a level name.
		Run("axis VerticalA -1", "frames 1", "axis VerticalA 0", "frames 10");
		Assert.Equal("Race", LevelDisplayArea.instance.GetCurrentLSLevelSelected().GetComponentInParent<LSLevelRow>().name);
		Run("axis VerticalA 1", "frames 1", "axis VerticalA 0", "frames 10");
		Assert.Equal("Twin Caves", Text("SelectedLevelName"));
		// The first click only selects the clicked thumbnail, Canyon Run, and the screen stays on
		// the selector; a second click on the now selected thumbnail opens the lobby and loads the
		// level.
		Run("click Thumbnail", "frames 1");
		Assert.Equal("Canyon Run", Text("SelectedLevelName"));
		Assert.Equal(MenuModel.Screen.LevelSelector, menu.screen);
		Run("click Thumbnail", "frames 20");
		Assert.Equal(MenuModel.Screen.GameLobby, menu.screen);
		Assert.Equal("DECanyonRun", menu.loadedLevel.info.levelId);
		Assert.Equal(336, menu.loadedLevel.levelWidth);
	}

	[Fact]
	public void LobbyShowsTheLevelModesRecordsTeamsAndStartsTheGame() {
		// Leaving the lobby returns to the login screen, not to the selector, so offline play has
		// to be chosen again.
		Run("click Thumbnail", "frames 1", "click Thumbnail", "frames 20", "click LeaveButton", "frames 1");
		Assert.Equal(MenuModel.Screen.Login, menu.screen);
		Run("click PlayOfflineButton", "frames 2", "click Thumbnail", "frames 20");
		Assert.Equal("Canyon Run", Text("LevelNameWide"));
		Assert.Equal("Designed by Rin Okada", Text("LevelAuthorWide"));
		Assert.Equal(GameMode.Race, menu.gameSettings.gameMode);
		Assert.True(Shown("Race") && Shown("LocalRecords") && !Shown("BlueTeam"));
		RaceResult run = new RaceResult { username = "Player 1", totalTime = 12.5f };
		// The record is written directly, and it appears only once the lobby redraws, here on the
		// way back from the help text, with 12.5 printed to two decimals.
		RaceRecords.CheckAndRegisterIfNewRaceRecord("DECanyonRun", run);
		Run("click HowToPlayButton", "frames 1");
		Assert.True(Shown("HowToPlayText") && !Shown("LevelNameWide"));
		Run("click HowToPlayBackButton", "frames 2");
		Assert.StartsWith("1. Player 1  12.50", Text("LocalRecords"));

		Assert.True(Shown("OfflineStatsDialog"));
		Run("click DisallowButton", "frames 1");
		Assert.Equal("false", PlayerPrefs.GetString(PlayerPrefsKeys.AllowOfflineStats));
		Assert.False(Shown("OfflineStatsDialog"));

		// After the player button click, team 1 holds one member; switching to Race then gathers
		// both players in team 0.
		Run("click Dogfight", "frames 1", "click PlayerButton(Clone)", "frames 1");
		Assert.Equal(GameMode.Dogfight, menu.gameSettings.gameMode);
		Assert.Single(menu.teams[1].members);
		Run("click Race", "frames 1");
		Assert.Equal(2, menu.teams[0].members.Count);

		// The selector opened from the lobby starts on the current level; up, left and thrust pick
		// another level, after which the author line changes, the mode becomes Dogfight and the
		// Race button is gone.
		Run("click ChangeLevelButton", "frames 1", "axis VerticalA 1", "frames 1", "axis VerticalA 0", "frames 10", "axis HorizontalA -1", "frames 1", "axis HorizontalA 0", "axis ThrustA 1", "frames 1", "axis ThrustA 0", "frames 20");
		Assert.Equal("Designed by Mika Vale", Text("LevelAuthorWide"));
		Assert.Equal(GameMode.Dogfight, menu.gameSettings.gameMode);
		Assert.False(Shown("Race"));

		// Start shows a countdown from 3, and 80 frames later the Game scene is running.
		Run("click StartGameButton", "frames 2");
		Assert.Equal("3", Text("Countdown"));
		Run("frames 80");
		Assert.Equal("Game", EngineHost.sceneName);
	}

	[Fact]
	public void LayoutHelpersFollowTheScreenSize() {
		Run("click Thumbnail", "frames 1", "click Thumbnail", "frames 20");
		Assert.True(Shown("LevelNameWide") && !Shown("LevelName"));
		Assert.True(Program.Find("LeftBar").GetComponent<Image>().enabled);
		// Portrait width and height switch the lobby to its narrow layout on the next frame.
		Screen.width = 720;
		Screen.height = 1280;
		Run("frames 1");
		Assert.True(Shown("LevelName") && !Shown("LevelNameWide"));
		Assert.False(Program.Find("LeftBar").GetComponent<Image>().enabled);
		// The bar's right anchor is 0.1 scaled twice by width over height: 0.1 × 0.5625 × 0.5625 ≈
		// 0.0316 at 720 by 1280.
		Assert.Equal(0.1f * 720 / 1280 * 720 / 1280, Program.Find("LeftBar").GetComponent<RectTransform>().anchorMax.x, 4);

		// the logo screen: its background fits the screen at 16:9, its buttons grow on a large screen
		List<string> log = new List<string>();
		// Host output is captured so the logo screen's log line can be checked.
		EngineHost.output = log.Add;
		Run("size 2560 1440");
		EngineHost.Start(Scenes.Logo);
		Run("frames 1");
		Assert.Contains("Scaling up! Screen is: 2560 x 1440", log);
		Assert.Equal(1.5f, Program.Find("Buttons").transform.localScale.x);
		// The background is refitted on the next frame without a scene restart: 620 wide and 620 ×
		// 9 / 16 = 348.75 high, which keeps 16:9.
		Run("size 600 1000", "frames 1");
		Vector2 size = Program.Find("Background").GetComponent<RectTransform>().sizeDelta;
		Assert.Equal(620f, size.x);
		Assert.Equal(620f * 9 / 16, size.y, 2);
		Run("size 1280 720");
		// Restarting Logo at 1280 by 720 puts the button scale back to 1; the background becomes
		// 1300 by 731.25.
		EngineHost.Start(Scenes.Logo);
		Run("frames 1");
		Assert.Equal(1f, Program.Find("Buttons").transform.localScale.x);
		size = Program.Find("Background").GetComponent<RectTransform>().sizeDelta;
		Assert.Equal(1300f, size.x);
		Assert.Equal(1300f * 9 / 16, size.y, 2);
	}

	[Fact]
	public void ReadObjectToFloatTakesEachFormMiniJsonGives() {
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German culture writes decimals with a comma, so reading "2.5" as 2.5 shows that the
		// string form is parsed independently of the current culture; long and double are the
		// types MiniJSON returns for JSON numbers.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try {
			Assert.Equal(3f, MiniJsonHelper.ReadObjectToFloat(3L));
			Assert.Equal(0.5f, MiniJsonHelper.ReadObjectToFloat(0.5));
			Assert.Equal(2.5f, MiniJsonHelper.ReadObjectToFloat("2.5"));
		} finally {
			// The culture is restored even when an assertion fails, so later tests run in their
			// own culture.
			CultureInfo.CurrentCulture = culture;
		}
	}

	/// <summary>
	/// Builds a level model from its entry in the available level list and fills levelData from the
	/// JSON resource, with no lobby or download involved.
	/// </summary>
	static LevelAssetModel Load(string id) {
		LevelAssetModel level = new LevelAssetModel(ResourceLoaderUtils.ListAvailableLevels()[id]);
		level.levelData = Json.Deserialize((Resources.Load("levels/" + id + ".json") as TextAsset).text) as Dictionary<string, object>;
		return level;
	}

	[Fact]
	public void OnlyALevelWithRaceGatesSupportsAndDefaultsToRace() {
		LevelAssetModel dogfight = Load("GRTwinCaves");
		Assert.True(dogfight.SupportsGameMode(GameMode.Dogfight));
		Assert.False(dogfight.SupportsGameMode(GameMode.Race));
		Assert.Equal(GameMode.Dogfight, dogfight.DefaultGameMode());
		LevelAssetModel race = Load("DECanyonRun");
		Assert.True(race.SupportsGameMode(GameMode.Dogfight) && race.SupportsGameMode(GameMode.Race));
		Assert.Equal(GameMode.Race, race.DefaultGameMode());
	}

	// Ground under each start position, platform and powerup; cannons embedded in ground, air before the fixed cannon's muzzle.
	[Fact]
	public void LevelObjectsStandOnTheGround() {
		foreach (string id in new[] { "GRTwinCaves", "DECanyonRun" }) {
			LevelAssetModel level = Load(id);
			// GetPixels returns rows bottom first, so ground mirrors the level y against 1007 and
			// indexes rows of 336 pixels; a pixel counts as ground when either texture has any
			// alpha there.
			Color[] destructible = (Resources.Load("levels/" + id + "_destructible") as Texture2D).GetPixels();
			Color[] indestructible = (Resources.Load("levels/" + id + "_indestructible") as Texture2D).GetPixels();
			Func<long, long, bool> ground = (x, y) => destructible[(1007 - y) * 336 + x].a > 0 || indestructible[(1007 - y) * 336 + x].a > 0;
			// Start positions are copied first, and platforms and powerups are added to the same
			// list below.
			var stands = new List<object>(level.levelData["players"] as List<object>);
			foreach (object o in level.levelData["objects"] as List<object>) {
				var levelObject = o as Dictionary<string, object>;
				string type = levelObject["type"] as string;
				// Every kind of cannon must sit inside ground at its own position.
				if (type.EndsWith("Cannon")) {
					Assert.True(ground((long)levelObject["x"], (long)levelObject["y"]));
				}
				if (type == "FixedCannon") {
					// The point eight pixels along the fixed cannon's direction must be air, so
					// its shots start in open space.
					Assert.False(ground((long)levelObject["x"] + 8 * (long)levelObject["xdir"], (long)levelObject["y"] + 8 * (long)levelObject["ydir"]));
				} else if (type == "LandingPlatform" || type == "PowerPod") {
					stands.Add(levelObject);
				}
			}
			foreach (Dictionary<string, object> p in stands) {
				// Level y grows downward, so y - 5 is five pixels higher: the object's own pixel
				// must be ground with air above it. The message names the level and the x so that
				// a failing object can be told apart.
				Assert.True(ground((long)p["x"], (long)p["y"]) && !ground((long)p["x"], (long)p["y"] - 5), id + " " + p["x"]);
			}
		}
	}

	[Fact]
	public void RaceResultDisplayMarksNewResultsAndTheTrailOwnerAndClears() {
		GameObject go = new GameObject("Results");
		go.AddComponent<Text>();
		RaceResultDisplay display = go.AddComponent<RaceResultDisplay>();
		// Times print to two decimals, so 20.004 shows as 20.00; the lines come out in time order
		// even though the list is not in that order.
		RaceResult slow = new RaceResult { username = "Ann", totalTime = 20.004f };
		RaceResult fast = new RaceResult { username = "Bo", totalTime = 10f };
		RaceResult slower = new RaceResult { username = "Ann", totalTime = 25f };
		List<RaceResult> results = new List<RaceResult> { slow, fast, slower };
		RacePath path = RacePath.FromDictionary(Json.Deserialize("{\"username\":\"Ann\",\"totalTime\":20,\"path\":\"1.2.90.0.3.4.180.50.0\"}") as Dictionary<string, object>);
		// The second list marks Bo's result as new, and the trail mark goes on Ann's 20.004 run,
		// not on her 25 run.
		display.ShowRaceResults(results, new List<RaceResult> { fast }, null, path, true, false);
		Assert.Equal("1. Bo  10.00  NEW\n2. Ann  20.00  (trail)\n3. Ann  25.00\n", go.GetComponent<Text>().text);
		Assert.Same(results, display.currentResults);
		// The stored path decodes into two points.
		Assert.Equal(2, AnalyticsReporter.decodePlayerPath(path.path).Count);
		// Null results clear the text and drop the stored list.
		display.ShowRaceResults(null, null, null, null, false, false);
		Assert.Equal("", go.GetComponent<Text>().text);
		Assert.Null(display.currentResults);
	}
}
