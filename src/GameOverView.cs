/*
 * Shows or hides the game-over panel, its first child, depending on the menu screen. On the first
 * frame of each visit it fills in the race or dogfight results and reports the match. While the
 * screen is showing, Return or ImmediatePlay starts a rematch. The button methods pass the actions
 * on to the shared game-over controller.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameOverView : MonoBehaviour
{
    /// <summary>
    /// True while the game-over screen is showing. It makes the one-time setup and ReportMatchEnded
    /// run only on the first frame of each visit.
    /// </summary>
    bool wasAlreadyOnGameOverScreen = false;

    public ShowBasedOnGameMode gameResult;
    public Text levelNameText;
    public Text resultText;
    public Text gameStats;
    public RaceResultDisplay records;
    public RaceResultDisplay current;

    public void Update ()
    {
        // With no child there is nothing to toggle, and GetChild(0) below would fail.
        if (this.transform.childCount == 0) {
            return;
        }

        if (GlobalModel.getInstance().menuModel.screen == MenuModel.Screen.GameOver) {

            if (! wasAlreadyOnGameOverScreen) {
                GameModel currentGame = GlobalModel.getInstance().currentGame;

                gameResult.SetGameMode(currentGame.gameSettings.gameMode);

                levelNameText.text = currentGame.loadedLevel.info.name;
                Debug.Log("Current level name is: " + currentGame.loadedLevel.info.name + "/" + currentGame.loadedLevel.info.levelId);

                // The main player is the first local player, looked up by user id. This needs at
                // least one local player and a matching entry in players.
                PlayerInfo mainPlayer = currentGame.players[GlobalModel.getInstance().menuModel.localPlayers[0].user.userId];
                GameResult gr; 
                if (currentGame.gameSettings.gameMode == GameMode.Race) {
                    gr = ShowRaceResult(mainPlayer);
                } else { // Dogfight is default
                    gr = ShowDogfightResult(mainPlayer);
                }                

                Debug.Log("ReportMatchEnded about to enter");
                AnalyticsReporter.ReportMatchEnded(currentGame.gameId, currentGame.loadedLevel.info.levelId, currentGame.players.Count, gr, mainPlayer.stats);

            }

            this.transform.GetChild(0).gameObject.SetActive(true);
            wasAlreadyOnGameOverScreen = true;

            // Unlike the match report, this runs on every frame the screen is showing.
            AnalyticsReporter.ResetPlayerPositions ();

            if (Input.GetKeyUp(KeyCode.Return) || Input.GetButtonDown("ImmediatePlay")) {
                Rematch();
            }


        }
        else {
            // Leaving the screen hides the panel and resets the flag, so the next visit runs the
            // setup again.
            this.transform.GetChild(0).gameObject.SetActive(false);
            wasAlreadyOnGameOverScreen = false;

        }
    }

    private GameResult ShowRaceResult(PlayerInfo mainPlayer) {
        GameModel currentGame = GlobalModel.getInstance().currentGame;

        List<RaceResult> raceResult = new List<RaceResult>();
        // Only players who completed the race are ranked.
        foreach(PlayerInfo aPlayer in currentGame.players.Values) {
            if (aPlayer.raceCompleted) {
                raceResult.Add(aPlayer.CalculateRaceResult());
            }
        }

        RacePath racePath = RaceRecords.GetRacePath(currentGame.loadedLevel.info.levelId);
        // Both lists are sorted in place so that their first entries can be compared below.
        RaceResult.Sort(raceResult);
        RaceResult.Sort(currentGame.loadedLevel.raceRecords);

        GameResult gr;
        string raceEndResult = "Race completed";
        if (raceResult.Count > 0) {
            if (GlobalModel.getInstance ().menuModel.online) {
                // Online, a best result that equals the top record means a world record.
                // Otherwise, if the main player's result appears in the records list, it is a
                // personal record. Offline, only the local record check applies. Both paths read
                // raceRecords[0], so the records list must not be empty.
                if (raceResult[0].Equals(currentGame.loadedLevel.raceRecords[0])) {
                    raceEndResult = "New world record!";
                } else if (currentGame.loadedLevel.raceRecords.Contains(mainPlayer.CalculateRaceResult())) {
                    raceEndResult = "New personal record!";
                }
            } else {
                if (raceResult[0].Equals(currentGame.loadedLevel.raceRecords[0])) {
                    raceEndResult = "New local record!";
                }
            }
        }

        // Checked in order: all players finished, then no teams alive, and anything else counts as
        // Escape.
        if (currentGame.HasAllPlayersCompletedRace()) {
            resultText.text = raceEndResult;
            gr = GameResult.RaceCompleted;
        }
        else if (currentGame.GetAliveTeams().Count == 0) {
            resultText.text = "No ships left";
            gr = GameResult.NoLivesLeft;
        }
        else { // Escape was pressed
            resultText.text = "Escape was pressed!";
            gr = GameResult.EscapeWasPressed;
        }

        current.ShowRaceResults(raceResult, null, currentGame.stats, racePath, false, true);

        // The records list is shown together with this race's results.
        records.ShowRaceResults(currentGame.loadedLevel.raceRecords, raceResult, currentGame.stats, racePath, true, false);
        return gr;
    }

    private GameResult ShowDogfightResult(PlayerInfo mainPlayer) {
        GameModel currentGame = GlobalModel.getInstance().currentGame;

        // The number of alive teams decides the outcome: 0 is a draw, more than 1 means Escape
        // ended the match, and exactly 1 is the winner.
        List<TeamModel> teams = currentGame.GetAliveTeams();
        GameResult gr = GameResult.EscapeWasPressed;
        TeamModel winningTeam = null;
        if (teams.Count == 0) {
            resultText.text = "Draw!";
            gr = GameResult.Draw;
        }
        else if (teams.Count > 1) {
            resultText.text = "Escape was pressed!";
            gr = GameResult.EscapeWasPressed;
        }
        else {
            winningTeam = teams[0];
            resultText.text = winningTeam.name + " wins!";
        }

        // With a winner, the result is Won if the winning team's members include the main player's
        // user id, and Lost otherwise.
        if (winningTeam != null) {
            if (winningTeam.members.Contains(mainPlayer.userId)) {
                gr = GameResult.Won;
            }
            else {
                gr = GameResult.Lost;
            }
        }
            
        int shotCount = currentGame.stats.ShotCount(ShotType.Shot);
        int fuelUsed = (int) currentGame.stats.fuel;
        int specialUsed = currentGame.stats.SpecialCount();
        // Indexes 0 and 1 are read directly, so livesLost needs at least two entries.
        int livesLost = currentGame.livesLost[0];
        int otherLives = currentGame.livesLost[1];

		// Each count picks its unit by value: 1 gives "1 shot", while 0 or 2 give "0 shots" or "2
		// shots".
		gameStats.text = "\n\n" + shotCount + (shotCount == 1 ? " shot" : " shots") + "\n" 
			+ fuelUsed + (fuelUsed == 1 ? " unit" : " units")  + "\n"
			+ specialUsed + (specialUsed == 1 ? " time" : " times")  + "\n"
			+ livesLost + (livesLost == 1 ? " ship" : " ships") + "\n"
			+ otherLives + (otherLives == 1 ? " ship" : " ships") + "\n";

        return gr;
    }

	/// <summary>
	/// These button handlers pass each action on to the shared game-over controller.
	/// </summary>
	public void Rematch() {
		MenuSingleton.instance.gameOverController.Rematch ();
	}

	public void Lobby() {
		MenuSingleton.instance.gameOverController.Lobby();
	}

	public void Leave() {
		MenuSingleton.instance.gameOverController.Leave ();
	}
}
