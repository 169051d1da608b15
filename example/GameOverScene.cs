/*
 * Builds the game over view under the menu canvas. It makes a panel with level and result labels,
 * a result area that switches by game mode between dogfight statistics and two race result
 * displays, and buttons wired to the view's Rematch, Lobby and Leave. The whole panel starts
 * inactive.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameHost {

// The Menu scene's game over view: level and result texts, dogfight stats or race results, Rematch, Lobby and Leave.
public static partial class SceneBuilders {

	static partial void BuildGameOverView(GameObject canvas) {
		GameOverView view = Node("GameOverView", canvas).AddComponent<GameOverView>();
		GameObject panel = Node("GameOverPanel", view.gameObject);
		view.levelNameText = Label("LevelName", panel, "");
		view.resultText = Label("Result", panel, "");

		// ShowBasedOnGameMode holds one child per game mode, dogfight and race, and both are built
		// here as siblings under GameResult.
		view.gameResult = Node("GameResult", panel).AddComponent<ShowBasedOnGameMode>();
		view.gameResult.dogfight = Node("Dogfight", view.gameResult.gameObject);
		Label("StatsLabels", view.gameResult.dogfight, "Statistics\n\nShots\nFuel used\nSpecial weapons\nWhite ships lost\nBlue ships lost");
		view.gameStats = Label("GameStats", view.gameResult.dogfight, "");
		view.gameResult.race = Node("Race", view.gameResult.gameObject);
		view.current = Label("CurrentRace", view.gameResult.race, "").gameObject.AddComponent<RaceResultDisplay>();
		view.records = Label("RaceRecords", view.gameResult.race, "").gameObject.AddComponent<RaceResultDisplay>();

		Press("RematchButton", panel).onClick.AddListener(view.Rematch);
		Press("LobbyButton", panel).onClick.AddListener(view.Lobby);
		Press("LeaveButton", panel).onClick.AddListener(view.Leave);
		panel.SetActive(false);
	}
}

}
