/*
 * Calls NetworkService's RPC receivers directly, as if another machine had sent each message, and
 * checks the MenuModel they change. Each test starts at the offline level selector.
 * JoinRemotePlayer adds a remote client and player through the same player-joined receiver.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameHost;
using UnityEngine;
using Xunit;

// Each network message as the network would deliver it: the [RPC] receiver of NetworkService on the other machine.
public class NetworkServiceTests : GameTest {
	public NetworkServiceTests() {
		ToLevelSelector();
	}

	NetworkService Service() {
		return NetworkService.instance;
	}

	void JoinRemotePlayer(string clientId, string userId, int team) {
		// Client and user ids are passed separately, though these tests use the same string for
		// both.
		Service().RpcPlayerJoined(clientId, userId, "Remote " + userId, team);
	}

	[Fact]
	public void CountdownStartedStartsTheLobbyCountdown() {
		menu.screen = MenuModel.Screen.GameLobby;
		Service().RpcGameCountdownStarted(1.5f);
		Assert.Equal(MenuModel.Screen.GameStarting, menu.screen);
		// The start time is the current time plus the countdown's 1.5 seconds.
		Assert.Equal(Time.time + 1.5f, menu.startGameTime, 3);
	}

	[Fact]
	public void LevelSelectedLoadsTheLevelAndLevelLoadedMarksTheRemoteClient() {
		JoinRemotePlayer("remote", "remote", 1);
		Service().RpcLevelSelected("GRTwinCaves");
		// The level loads over frames rather than within the call.
		EngineHost.Frames(10);
		Assert.True(menu.IsSelectedLevelLoaded());
		Assert.False(menu.clients["remote"].levelLoaded);
		Service().RpcLevelLoaded("remote", "GRTwinCaves");
		Assert.True(menu.clients["remote"].levelLoaded);
		// A loaded message from a client that never joined must not throw.
		Service().RpcLevelLoaded("gone", "GRTwinCaves");

		// A load that completes after another level was selected does not replace it.
		LevelAssetModel twinCaves = menu.loadedLevel;
		Service().RpcLevelSelected("DECanyonRun");
		EngineHost.Frames(10);
		// Completing the older Twin Caves load after Canyon Run was selected must leave Canyon Run
		// as the loaded level.
		MenuSingleton.instance.levelSelectorController.LoadLevelCompleted(twinCaves);
		Assert.Equal("DECanyonRun", menu.loadedLevel.info.levelId);
	}

	[Fact]
	public void TeamsChangedMovesThePlayersToTheirNewTeams() {
		JoinRemotePlayer("remote", "remote", 1);
		string me = menu.localPlayers[0].user.userId;
		// The message is a JSON list of member lists whose index is the team number; here team 0
		// is empty and team 1 holds both players, while the team names stay as they were.
		Service().RpcTeamsChanged(MiniJSON.Json.Serialize(new List<object> { new List<string>(), new List<string> { "remote", me } }));
		Assert.Equal(1, menu.players[me].team);
		Assert.Equal(new List<string> { "remote", me }, menu.teams[1].members);
		Assert.Equal("White", menu.teams[0].name);
	}

	[Fact]
	public void SettingsChangedMergesTheServersSettings() {
		GameSettingsModel settings = new GameSettingsModel();
		settings.gameMode = GameMode.Race;
		settings.numberOfLives = 3;
		// Settings arrive as the JSON form of a GameSettingsModel dictionary.
		Service().RpcGameSettingsChanged(MiniJSON.Json.Serialize(settings.ToDictionary()));
		Assert.Equal(GameMode.Race, menu.gameSettings.gameMode);
		Assert.Equal(3, menu.gameSettings.numberOfLives);
	}

	[Fact]
	public void GoingToLobbyAndGameEndedMoveTheGameOverScreen() {
		Service().RpcGameEnded();
		Assert.Equal(MenuModel.Screen.GameOver, menu.screen);
		Service().RpcGoingToLobby();
		Assert.Equal(MenuModel.Screen.GameLobby, menu.screen);
	}

	[Fact]
	public void AKickedPlayerLeavesThePlayersTeamsAndClients() {
		JoinRemotePlayer("remote", "remote", 1);
		Assert.True(menu.players.ContainsKey("remote"));
		Service().KickPlayer(menu.players["remote"]);
		Assert.False(menu.players.ContainsKey("remote"));
		Assert.DoesNotContain("remote", menu.teams[1].members);
		Assert.False(menu.clients.ContainsKey("remote"));
	}

	[Fact]
	public void LeavingTheNetworkGameClearsTheRemoteClients() {
		JoinRemotePlayer("remote", "remote", 0);
		// Only the local client me remains after leaving.
		Service().LeaveNetworkGame(false);
		Assert.Equal(new List<string> { "me" }, new List<string>(menu.clients.Keys));
	}
}
