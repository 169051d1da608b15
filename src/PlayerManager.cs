/*
 * Tracks local players' controls, lives and race results in GlobalModel's current game, and drives
 * how a level ends. Local players are spawned half a second after Start. On a death, PlayerDied
 * counts the loss and either uses up a life and schedules a respawn, or marks the player
 * eliminated and ends the level once that player's whole team is eliminated. Race completions are
 * recorded, reported and sent to other clients. Every level exit goes through GoingToQuitLevel,
 * which mirrors the exit over the network and then loads the "Menu" scene after a delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
///  Player manager manages current player objects, health, lives etc and whatever starts with "Player"
/// </summary>
public class PlayerManager : MonoBehaviour
{
    public static PlayerManager instance { get; private set; }

    /// <summary>
    /// Indexed by playerInfo.localCamera. Slot 0 keeps the PlayerControls defaults and slot 1 uses
    /// the B input axes.
    /// </summary>
    public PlayerControls[] controls = new PlayerControls[2];

    void Awake()
    {
        // If more than one instance exists, the last Awake wins.
        instance = this;

        //
        // Controls for player A
        // 
        controls[0] = new PlayerControls();
        //
        // Controls for player B
        // 
        controls[1] = new PlayerControls();
        controls[1].axisForRotation = "HorizontalB";
        controls[1].axisForShooting = "VerticalB";
        controls[1].thrustControl = "ThrustB";
        controls[1].weaponCycle = "CycleB";
    }

    // Use this for initialization
    void Start()
    {
        //
        // yield waiting a bit, causing the players to spawn after everything else is loaded and ready
        // 
        StartCoroutine(SpawnLocalPlayers());
    }

    private IEnumerator SpawnLocalPlayers()
    {
        // The delay lets other scene objects finish starting before players are spawned.
        yield return new WaitForSeconds(0.5f);
        //
        // Spawn all players that have been defined as local players
        //
        foreach (PlayerInfo playerInfo in GlobalModel.getInstance().currentGame.players.Values)
        {
            if (playerInfo.local)
            {
                if (GlobalModel.getInstance().currentGame.gameSettings.gameMode == GameMode.Race)
                {
                    // In race mode the first lap timer starts at spawn time.
                    playerInfo.currentRaceLapStarted = Time.time;
                }
                // A localCamera value outside 0..1 throws IndexOutOfRangeException here.
                LevelManager.instance.RespawnPlayer(playerInfo, controls[playerInfo.localCamera]);
            }
        }
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            EscapeGame();
        }
    }

    public void EscapeGame()
    {
        // Escape skips the game-over clip and returns to the menu after 0.1 seconds.
        GoingToQuitLevel(GameResult.EscapeWasPressed, false, 0.1f);
    }

    public int GetLifeCount(PlayerInfo playerInfo)
    {
        // Lives are counted per team, so all players on a team share them.
        return GlobalModel.getInstance().currentGame.livesRemaining[playerInfo.team];
    }

    public void PlayerGotExtraLife(int team)
    {
        GlobalModel.getInstance().currentGame.livesRemaining[team]++;
    }

    /// <summary>
    /// Uses up a life and returns true only while the team count is above 0; at 0 the count stays 0
    /// and the result is false.
    /// </summary>
    public bool CheckAndDecrementRemainingLives(PlayerInfo playerInfo)
    {
        //
        // Check that we have enough lives left if we have died
        //
        if (GlobalModel.getInstance().currentGame.livesRemaining[playerInfo.team] > 0)
        {
            GlobalModel.getInstance().currentGame.livesRemaining[playerInfo.team]--;
            return true;
        }
        return false;
    }

    public void PlayerDied(PlayerInfo playerInfo)
    {
        // The loss is counted before the life check, so the final death is counted too.
        GlobalModel.getInstance().currentGame.livesLost[playerInfo.team]++;
        playerInfo.stats.livesLost++;
        bool hasEnoughLives = CheckAndDecrementRemainingLives(playerInfo);
        // Only local players are respawned from here.
        if (hasEnoughLives && playerInfo.local)
        {
            StartCoroutine(WaitAndRevive(GameConstants.PLAYER_RESPAWN_DELAY, playerInfo));
        }

        //
        // If no lives left at all and one team is eliminated, the game is over
        //
        if (!hasEnoughLives)
        {
            Debug.Log("Player " + playerInfo.userId + " has exhausted all of his lives!");
            playerInfo.eliminated = true;
            // Only the dying player's team is checked. The level ends with GameResult.Won, the
            // game-over clip and a 4-second wait.
            if (AllPlayersEliminatedForTeam(playerInfo.team))
            {
                GoingToQuitLevel(GameResult.Won, true, 4);
            }
        }
    }

    public bool RaceCompleted(PlayerInfo currentPlayer, RaceResult raceResult)
    {
        // The record check runs first so both analytics reports can include isNewRecord.
        bool isNewRecord = RaceRecords.CheckAndRegisterIfNewRaceRecord(GlobalModel.getInstance().currentGame.loadedLevel.info.levelId, raceResult);
        AnalyticsReporter.ReportRaceCompleted(
            GlobalModel.getInstance().currentGame.loadedLevel.info.levelId,
            isNewRecord,
            raceResult);
        AnalyticsReporter.ReportRacePlayerPath(
            GlobalModel.getInstance().currentGame.loadedLevel.info.levelId,
            isNewRecord,
            raceResult);

        if (GlobalModel.getInstance().currentGame.networked)
        {
            // The result travels as JSON of ToDictionary(), and the receiver rebuilds it with
            // RaceResult.FromDictionary.
            GetComponent<NetworkView>().RPC("RpcRaceCompleted", RPCMode.Others,
                currentPlayer.userId,
                MiniJSON.Json.Serialize(raceResult.ToDictionary()));
        }
        // RPCMode.Others excludes the sender, so the local state is updated directly.
        RaceCompletedInternal(currentPlayer.userId, raceResult);

        return isNewRecord;
    }
    [RPC]
    private void RpcRaceCompleted(string userId, string json)
    {
        // Receiving clients register the record but send no analytics, so only the finishing
        // client reports.
        RaceResult raceResult = RaceResult.FromDictionary((Dictionary<string, object>)MiniJSON.Json.Deserialize(json));
        RaceRecords.CheckAndRegisterIfNewRaceRecord(GlobalModel.getInstance().currentGame.loadedLevel.info.levelId, raceResult);
        RaceCompletedInternal(userId, raceResult);
    }
    private void RaceCompletedInternal(
        string userId,
        RaceResult raceResult)
    {
        // The players dictionary is keyed by userId, and an unknown id throws
        // KeyNotFoundException.
        PlayerInfo playerInfo = GlobalModel.getInstance().currentGame.players[userId];

        playerInfo.raceCompleted = true;
        playerInfo.raceLapTimes = raceResult.lapTimes;
        // Checked after each completion, so the last player to finish triggers the exit.
        if (GlobalModel.getInstance().currentGame.HasAllPlayersCompletedRace())
        {
            GoingToQuitLevel(GameResult.RaceCompleted, false, 4);
        }
    }

    private bool AllPlayersEliminatedForTeam(int team)
    {
        foreach (PlayerInfo playerInfo in GlobalModel.getInstance().currentGame.players.Values)
        {
            // Returns false at the first team member still in play; a team with no players counts
            // as eliminated.
            if (playerInfo.team == team && !playerInfo.eliminated)
            {
                return false;
            }
        }
        return true;
    }

    private void GoingToQuitLevel(GameResult gameResult, bool playGameOver, float waitTime)
    {
        //
        // If game is networked, send commands to all other clients that the level is going to be quit.
        // This is not node specific, all clients should quit and return to the menu system
        //
        if (GlobalModel.getInstance().currentGame.networked)
        {
            // The result is sent as a string, but the receiver does not use it.
            GetComponent<NetworkView>().RPC("RpcGoingToQuitLevel", RPCMode.Others, gameResult.ToString(), playGameOver, waitTime);
        }
        StartCoroutine(WaitAndQuitLevel(playGameOver, waitTime));
    }
    [RPC]
    private void RpcGoingToQuitLevel(string gameResult, bool playGameOver, float waitTime)
    {
        StartCoroutine(WaitAndQuitLevel(playGameOver, waitTime));
    }

    /// <summary>
    /// With playGameOver the total delay is 1 second plus waitTime; the elimination path waits 1 +
    /// 4 = 5 seconds before loading the menu.
    /// </summary>
    private IEnumerator WaitAndQuitLevel(bool playGameOver, float waitTime)
    {
        Music music = Music.GetInstance();
        if (music != null)
        {
            music.StopMusic();
        }

        if (playGameOver)
        {
            yield return new WaitForSeconds(1.0f);
            StartGameSound.GetInstance().PlayEndClip();
        }

        yield return new WaitForSeconds(waitTime);

        Debug.LogWarning("Gaming finishing -- returning to menu system");
        // The menu model is set before LoadScene so the menu opens on the GameOver screen.
        GlobalModel.getInstance().menuModel.screen = MenuModel.Screen.GameOver;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Menu");
    }

    private IEnumerator WaitAndRevive(float waitTime, PlayerInfo playerInfo)
    {
        Debug.Log("Will revive in 2 seconds!");
        yield return new WaitForSeconds(waitTime);
        Debug.Log("Reviving!");
        // Uses the same control lookup as the first spawn.
        LevelManager.instance.RespawnPlayer(playerInfo, controls[playerInfo.localCamera]);
    }

    public PlayerControls GetControls(int controlsNr)
    {
        return controls[controlsNr];
    }
}
