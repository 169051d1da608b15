/*
 * Applies lobby actions to the shared menu model and, when a network session exists, sends them to
 * the other players through the network service. Local actions such as team moves, game mode
 * changes and the countdown are written to the model first and then sent. Incoming network events
 * reach the model through GameStarted, GameCountdownStarted and TeamsChanged, which only update
 * local state.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using System.Dynamic;

public class LobbyController
{
    private MenuModel menu;
    private NetworkService networkService;
	/// <summary>
	/// Delay in seconds from the start of the countdown to the game, used both locally and in the
	/// message sent to clients.
	/// </summary>
	private readonly float COUNTDOWN_TIMER_SECONDS = 1.5f;

    public LobbyController(MenuModel menu, NetworkService networkService)
    {
        this.menu = menu;
        this.networkService = networkService;
    }

    public void ChangeLevel()
    {
        menu.screen = MenuModel.Screen.LevelSelector;
    }

    public void StartGame()
    {
        GameStarted();

        if (menu.networkSession != null && menu.networkSession.isServer)
        {
            networkService.SendGameStarted();
        }
    
		// Needs at least two teams; the member counts of the first two are reported as left and
		// right.
		int teamLeftCt = GlobalModel.getInstance().menuModel.teams[0].members.Count;
		int teamRightCt = GlobalModel.getInstance().menuModel.teams[1].members.Count;
		AnalyticsReporter.ReportMatchStarted(GlobalModel.getInstance().currentGame.gameId, 
			GlobalModel.getInstance().currentGame.loadedLevel.info.levelId, 
			GlobalModel.getInstance().currentGame.players.Count, 
			teamLeftCt, 
			teamRightCt);
    }

	public void GameStarted()
	{
		// The guard means a repeated call while already in the game neither restarts it nor
		// reloads the scene.
		if (menu.screen != MenuModel.Screen.Game)
		{
			menu.screen = MenuModel.Screen.Game;
			GlobalModel.getInstance().StartNewGame();
			SceneManager.LoadScene("Game", LoadSceneMode.Single);
		}
	}

    public void StartGameCountdown ()
	{
		GameCountdownStarted(COUNTDOWN_TIMER_SECONDS);

		if (menu.networkSession != null)
		{
			networkService.SendGameSettingsChanged(menu.gameSettings.ToDictionary());
			networkService.SendLevelSelected(menu.selectedLevel);
			networkService.SendGameCountdownStarted(COUNTDOWN_TIMER_SECONDS);
		}
	}

	public void GameCountdownStarted(float time)
	{
		menu.screen = MenuModel.Screen.GameStarting;
		// Stores an absolute start time: with the 1.5 second delay, a countdown begun at Time.time
		// 10 sets startGameTime to 11.5.
		menu.startGameTime = Time.time + time;
	}

    public void Leave()
    {
        menu.selectedLevel = null;

        // Online players return to the online menu and close the session as server or client,
        // while offline players go back to login.
        if (menu.online)
        {
            if (menu.networkSession != null)
            {
                networkService.LeaveNetworkGame(menu.networkSession.isServer);
                menu.networkSession = null;
            }
            menu.screen = MenuModel.Screen.OnlineMenu;
        }
        else
        {
            menu.screen = MenuModel.Screen.Login;
        }
    }

    public void AnnouncePublicly()
    {
        // The announced flag limits this to one announcement per session, made with the first
        // local player's identity.
        if (!menu.networkSession.announced)
        {
            long timeStamp = AnalyticsReporter.CurrentUnixTime();
            networkService.AnnouncePublicly(menu.localPlayers[0].user.userId, menu.localPlayers[0].user.nickname, timeStamp);

            menu.networkSession.announced = true;
        }
    }

    public void SetGameMode(GameMode gameMode)
	{
		if (menu.gameSettings.gameMode != gameMode)
		{
			menu.gameSettings.gameMode = gameMode;

			// In race mode everyone plays on team 0, so all other players are moved there before
			// the teams and settings are sent.
			if (gameMode == GameMode.Race)
			{
				foreach (UserModel player in menu.players.Values)
				{
					if (player.team != 0)
					{
						InternalChangePlayerTeam(player, 0);
					}
				}

				UpdateTeamsOverNetworkIfRequired();
			}

			GameSettingsChanged(menu.gameSettings.ToDictionary());
		}
	}

    public void GameSettingsChanged(Dictionary<GameSettingsModel.FieldName, object> changedGameSettings)
	{
        if (menu.networkSession != null)
        {
            networkService.SendGameSettingsChanged(changedGameSettings);
        }
    }

    public void KickPlayer(UserModel player)
    {
        if (menu.networkSession != null && menu.networkSession.isServer)
        {
            networkService.KickPlayer(player);
        }
    }

    public void ChangePlayerTeam(UserModel player, int team)
	{
		// Team changes are ignored in race mode, so everyone stays on team 0.
		if (menu.gameSettings.gameMode != GameMode.Race)
		{
			Debug.Log("Changing team of player " + player.nickname + " from " + player.team + " to " + team + " at time " + Time.time);
			InternalChangePlayerTeam(player, team);
			UpdateTeamsOverNetworkIfRequired();
		}
    }

	private void InternalChangePlayerTeam(UserModel player, int team)
	{
		// Teams are looked up by index, so the player's current team and the target team must both
		// be valid indices. Moving a player to the same team removes the id and then adds it
		// again.
		menu.teams[player.team].members.Remove(player.userId);
		menu.teams[team].members.Add(player.userId);
		player.team = team;
	}

    public void UpdateTeamsOverNetworkIfRequired()
    {
        if (menu.networkSession != null)
        {
            networkService.UpdateTeamMembers(menu.teams);
        }
    }

    public void TeamsChanged(List<TeamModel> teams)
    {
        // Adopts the received list as a whole. Each player's team becomes the index of the team
        // that lists them, and every listed id must exist in menu.players or the lookup throws.
        menu.teams = teams;

        int teamIndex = 0;
        foreach (TeamModel team in teams)
        {
            foreach (String playerId in team.members)
            {
                menu.players[playerId].team = teamIndex;
            }
            teamIndex++;
        }
    }
}
