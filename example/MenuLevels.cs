/*
 * Builds the menu's level selector, lobby and how-to-play screens under the shared canvas. Each
 * view component sits on an outer object that stays active, while its screen is a child that
 * starts inactive. The thumbnail and row objects are made as prefabs and handed to
 * LevelDisplayArea. The lobby's buttons, toggle and dialog call straight into LobbyView and its
 * statistics checkbox.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameHost {

// The Menu scene's level views: level selector, lobby, how to play, and the lobby's layout helpers.
public static partial class SceneBuilders {

	static partial void BuildLevelViews(GameObject canvas) {
		BuildLevelSelector(canvas);
		BuildLobby(canvas);

		HowToPlayView howTo = Node("HowToPlayView", canvas).AddComponent<HowToPlayView>();
		GameObject howToScreen = Node("HowToPlayScreen", howTo.gameObject);
		Label("HowToPlayText", howToScreen, "Thrust, turn and fire. Dogfight: shoot the other team down. Race: fly through the numbered gates in order.");
		Press("HowToPlayBackButton", howToScreen).onClick.AddListener(howTo.HideToToPlay);
		howToScreen.SetActive(false);
	}

	// The level selector; its display area wakes when the screen first shows (after the login has loaded the level index).
	static void BuildLevelSelector(GameObject canvas) {
		GameObject selector = Node("LevelSelectorView", canvas);
		selector.AddComponent<LevelSelectorView>();
		GameObject screen = Node("LevelSelectorScreen", selector);
		LevelDisplayArea area = Node("LevelDisplayArea", screen).AddComponent<LevelDisplayArea>();
		area.levelSelectionIndicator = Node("SelectionIndicator", screen);
		area.levelSelectionText = Label("SelectedLevelName", screen, "");

		// One thumbnail prefab is shared: the display area and the row prefab hold the same
		// object.
		GameObject thumbnail = EngineHost.Prefab("LevelThumbnail");
		LSLevel lsLevel = thumbnail.AddComponent<LSLevel>();
		lsLevel.gameObjectQuad = Node("Thumbnail", thumbnail);
		lsLevel.gameObjectQuad.AddComponent<Renderer>();
		lsLevel.gameObjectQuad.AddComponent<LevelThumbnailCheckClick>();
		area.levelThumbnailPrefab = thumbnail;

		// Each row prefab carries an LSLevelRow, a Levels container child and a label under its
		// own RowCanvas.
		GameObject row = EngineHost.Prefab("LevelRow");
		LSLevelRow lsRow = row.AddComponent<LSLevelRow>();
		lsRow.levelThumbnailPrefab = thumbnail;
		lsRow.levelContainer = Node("Levels", row);
		Label("Label", Node("RowCanvas", row), "");
		area.levelRowPrefab = row;
		screen.SetActive(false);
	}

	static void BuildLobby(GameObject canvas) {
		LobbyView lobby = Node("LobbyView", canvas).AddComponent<LobbyView>();
		lobby.gameObject.AddComponent<AudioSource>();
		lobby.countdownAudioClip = new AudioClip();
		GameObject screen = Node("LobbyScreen", lobby.gameObject);

		// The selected level is built twice, once in a tall layout and once in a wide one.
		// LobbyView keeps a picture, name and author for each layout.
		TallOrWideModeLevelSelected tallOrWide = Node("SelectedLevel", screen).AddComponent<TallOrWideModeLevelSelected>();
		tallOrWide.tallModeObject = Node("Tall", tallOrWide.gameObject);
		lobby.selectedLevelDisplay = Node("LevelPicture", tallOrWide.tallModeObject).AddComponent<RawImage>();
		lobby.selectedLevelName = Label("LevelName", tallOrWide.tallModeObject, "");
		lobby.selectedLevelAuthor = Label("LevelAuthor", tallOrWide.tallModeObject, "");
		tallOrWide.wideModeObject = Node("Wide", tallOrWide.gameObject);
		lobby.selectedLevelDisplayWide = Node("LevelPictureWide", tallOrWide.wideModeObject).AddComponent<RawImage>();
		lobby.selectedLevelNameWide = Label("LevelNameWide", tallOrWide.wideModeObject, "");
		lobby.selectedLevelAuthorWide = Label("LevelAuthorWide", tallOrWide.wideModeObject, "");

		// Makes one bar per side: the first pass has left true and the second has it false. Each
		// bar gets a WidescreenHandler size of 0.1.
		foreach (bool left in new bool[] { true, false }) {
			GameObject bar = Node(left ? "LeftBar" : "RightBar", screen);
			bar.AddComponent<RectTransform>();
			bar.AddComponent<Image>();
			WidescreenHandler handler = bar.AddComponent<WidescreenHandler>();
			handler.left = left;
			handler.size = 0.1f;
		}

		lobby.gameModeButtons = Node("GameModeButtons", screen).AddComponent<ToggleButtons>();
		// Makes one button per mode, named and labelled by the enum name. modeButton is declared
		// inside the loop, so each delegate passes its own button to GameModeSelected.
		foreach (GameMode mode in new GameMode[] { GameMode.Dogfight, GameMode.Race }) {
			Button modeButton = Press(mode.ToString(), lobby.gameModeButtons.gameObject);
			Label("Text", modeButton.gameObject, mode.ToString());
			modeButton.onClick.AddListener(delegate { lobby.GameModeSelected(modeButton.gameObject); });
		}

		lobby.whiteTeamPanel = Node("WhiteTeam", screen);
		Label("WhiteTeamTitle", lobby.whiteTeamPanel, "White team");
		// The blue team panel doubles as the dogfight child, and the race child holds local
		// records. In race mode, the records appear where the blue team would be.
		lobby.rightSide = Node("RightSide", screen).AddComponent<ShowBasedOnGameMode>();
		lobby.blueTeamPanel = Node("BlueTeam", lobby.rightSide.gameObject);
		Label("BlueTeamTitle", lobby.blueTeamPanel, "Blue team");
		lobby.rightSide.dogfight = lobby.blueTeamPanel;
		lobby.rightSide.race = Node("RaceRecords", lobby.rightSide.gameObject);
		Text records = Label("LocalRecords", lobby.rightSide.race, "");
		lobby.raceResultDisplay = records.gameObject.AddComponent<RaceResultDisplay>();

		// The player entry prefab has a name label and a kick button that starts inactive.
		Button player = EngineHost.Prefab("PlayerButton").AddComponent<Button>();
		Label("Name", player.gameObject, "");
		Press("KickButton", player.gameObject).gameObject.SetActive(false);
		lobby.playerTeamEntryButtonPrefab = player;

		lobby.startGameButton = Press("StartGameButton", screen);
		lobby.startGameButton.onClick.AddListener(lobby.StartGame);
		lobby.changeLevelButton = Press("ChangeLevelButton", screen);
		lobby.changeLevelButton.onClick.AddListener(lobby.ChangeLevel);
		Press("HowToPlayButton", screen).onClick.AddListener(lobby.ShowHowToPlay);
		Press("LeaveButton", screen).onClick.AddListener(lobby.Leave);
		// Both countdown labels hang off the lobby object rather than the screen, so deactivating
		// the screen does not hide them.
		lobby.countdownTimerText = Label("Countdown", lobby.gameObject, "");
		lobby.countdownTimerText.gameObject.SetActive(false);
		lobby.countdownTimerDarkText = Label("CountdownDark", lobby.gameObject, "");
		lobby.countdownTimerDarkText.gameObject.SetActive(false);

		lobby.analyticsCheckbox = Node("AllowStatisticsToggle", screen).AddComponent<AnalyticsOfflineCheckbox>();
		Toggle toggle = lobby.analyticsCheckbox.gameObject.AddComponent<Toggle>();
		// The toggle's new value is ignored: every change calls ToggleStatisticsAllowed.
		toggle.onValueChanged.AddListener(delegate { lobby.analyticsCheckbox.ToggleStatisticsAllowed(); });
		Label("Label", toggle.gameObject, "Send anonymous statistics");

		// The shade and the offline statistics dialog are built active inside the screen, with
		// Allow and Disallow going to LobbyView.
		lobby.modalDialogShade = Node("DialogShade", screen).AddComponent<Image>();
		lobby.modalDialog = Node("OfflineStatsDialog", screen);
		Label("Question", lobby.modalDialog, "May the game send anonymous statistics while you play offline?");
		Press("AllowButton", lobby.modalDialog).onClick.AddListener(lobby.AllowStatsOffline);
		Press("DisallowButton", lobby.modalDialog).onClick.AddListener(lobby.DisallowStatsOffline);
		screen.SetActive(false);
	}
}

}
