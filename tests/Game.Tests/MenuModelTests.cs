/*
 * Builds menu state through the controllers the menu screens use, calling MenuSingleton's
 * controllers and MenuBarView directly instead of clicking. Each test starts offline play through
 * PlayOffline, on Android for one local player or on Linux for two. It then checks the MenuModel
 * that the base class placed in GlobalModel: its players, teams, clients and screen. Tests that
 * start a game read the resulting GameModel from GlobalModel and drive deaths and race finishes
 * through a PlayerManager on a new GameObject.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameHost;
using UnityEngine;
using Xunit;

// The menu's models and controllers, driven through the controllers MenuSingleton creates in the host's Menu scene.
public class MenuModelTests : GameTest {
    // CreateNetworkService started (NetworkService, AnalyticsReporter, Music), then the Menu scene; fresh PlayerPrefs.
    void OpenMenu(RuntimePlatform platform) {
        // The platform is set before the scenes start, so offline play sees it when it decides how
        // many local players to create.
        Application.platformOverride = platform;
        EngineHost.Start(Scenes.CreateNetworkService);
        // One frame runs the first scene before the menu scene is started.
        EngineHost.Frame();
        EngineHost.Start(Scenes.NewMenuSystem);
    }

    // Offline play as LoginView starts it: one player, or two on a desktop.
    void PlayOffline(RuntimePlatform platform) {
        OpenMenu(platform);
        // The first local player gets the device id with lp1 appended; on a desktop the second
        // player gets lp2 by the same pattern.
        MenuSingleton.instance.loginController.PlayOffline(DeviceId.Get() + "lp1", "Player 1", false);
    }

    UserModel Player(int i) { return menu.localPlayers[i].user; }

    /// <summary>
    /// This is only valid once GameStarted has built currentGame; it looks the player up by the
    /// menu user's id.
    /// </summary>
    PlayerInfo InGame(int i) { return GlobalModel.getInstance().currentGame.players[Player(i).userId]; }

    [Fact]
    public void PlayOfflineWithOnePlayer() {
        PlayOffline(RuntimePlatform.Android);
        Assert.Equal(MenuModel.Screen.LevelSelector, menu.screen);
        Assert.False(menu.online);
        Assert.Single(menu.localPlayers);
        Assert.Equal(new[] { Player(0).userId }, menu.players.Keys);
        Assert.Equal(new[] { Player(0).userId }, menu.teams[0].members);
        Assert.Empty(menu.teams[1].members);
        // The single client key me is this machine's own client; leaving a network game or logging
        // out brings the clients back to just this key.
        Assert.Equal(new[] { "me" }, menu.clients.Keys);
    }

    [Fact]
    public void PlayOfflineOnDesktopAddsSecondPlayerToBlueTeam() {
        PlayOffline(RuntimePlatform.LinuxPlayer);
        Assert.Equal(2, menu.localPlayers.Count);
        // The second player uses camera 1 and starts in team 1, the blue team.
        Assert.Equal(1, menu.localPlayers[1].localCamera);
        Assert.Equal("Player 2", Player(1).nickname);
        Assert.Equal(DeviceId.Get() + "lp2", Player(1).userId);
        Assert.Equal(new[] { Player(1).userId }, menu.teams[1].members);
        Assert.True(Player(1).IsLocal());
    }

    [Fact]
    public void MenuBarAddsAndRemovesSecondPlayer() {
        PlayOffline(RuntimePlatform.Android);
        MenuBarView bar = GameObject.Find("MenuBarView").GetComponent<MenuBarView>();
        // Toggling adds the second player to both localPlayers and players; toggling again removes
        // it from those and from team 1.
        bar.ToggleSecondPlayer();
        Assert.Equal(2, menu.localPlayers.Count);
        Assert.Equal(2, menu.players.Count);
        bar.ToggleSecondPlayer();
        Assert.Single(menu.localPlayers);
        Assert.Single(menu.players);
        Assert.Empty(menu.teams[1].members);
    }

    [Fact]
    public void SecondPlayerJoinsWhiteTeamInRace() {
        PlayOffline(RuntimePlatform.Android);
        // Race mode is set first, so the added player goes to team 0 instead of team 1.
        MenuSingleton.instance.lobbyController.SetGameMode(GameMode.Race);
        MenuSingleton.instance.playerController.AddSecondPlayer();
        Assert.Equal(0, Player(1).team);
        Assert.Equal(2, menu.teams[0].members.Count);
    }

    [Fact]
    public void LobbyChangesPlayerTeam() {
        PlayOffline(RuntimePlatform.LinuxPlayer);
        // On a desktop the two players start in teams 0 and 1, so moving player 0 leaves team 0
        // empty.
        MenuSingleton.instance.lobbyController.ChangePlayerTeam(Player(0), 1);
        Assert.Equal(1, Player(0).team);
        Assert.Empty(menu.teams[0].members);
        Assert.Equal(2, menu.teams[1].members.Count);
    }

    [Fact]
    public void RaceModeMovesEveryoneToWhiteTeamAndKeepsThemThere() {
        PlayOffline(RuntimePlatform.LinuxPlayer);
        LobbyController lobby = MenuSingleton.instance.lobbyController;
        lobby.SetGameMode(GameMode.Race);
        Assert.Equal(GameMode.Race, menu.gameSettings.gameMode);
        Assert.Equal(0, Player(1).team);
        Assert.Empty(menu.teams[1].members);
        // In Race mode a move to team 1 has no effect, and the player stays in team 0.
        lobby.ChangePlayerTeam(Player(1), 1);
        Assert.Equal(0, Player(1).team);
    }

    [Fact]
    public void StartingGameBuildsPlayersTeamsAndLives() {
        PlayOffline(RuntimePlatform.LinuxPlayer);
        MenuSingleton.instance.lobbyController.ChangePlayerTeam(Player(1), 0);
        menu.gameSettings.numberOfLives = 3;
        // GameStarted turns the menu state into a GameModel; teamMember is the index within the
        // team, so two players in team 0 get 0 and 1, and the lobby's numberOfLives of 3 becomes
        // the starting lives.
        MenuSingleton.instance.lobbyController.GameStarted();
        GameModel game = GlobalModel.getInstance().currentGame;
        Assert.Equal(MenuModel.Screen.Game, menu.screen);
        Assert.Equal(2, game.players.Count);
        Assert.True(InGame(0).local && InGame(1).local);
        Assert.Equal(new[] { 0, 1 }, new[] { InGame(0).localCamera, InGame(1).localCamera });
        Assert.Equal(new[] { 0, 0 }, new[] { InGame(0).team, InGame(1).team });
        Assert.Equal(new[] { 0, 1 }, new[] { InGame(0).teamMember, InGame(1).teamMember });
        Assert.Equal(new[] { 3, 3 }, game.livesRemaining);
        Assert.Equal(new[] { 0, 0 }, game.livesLost);
        Assert.False(game.networked);
        Assert.True(game.server);
        // The game gets its own settings object, not the lobby's.
        Assert.NotSame(menu.gameSettings, game.gameSettings);
    }

    [Fact]
    public void DogfightIsWonByTheTeamWithShipsLeft() {
        PlayOffline(RuntimePlatform.LinuxPlayer);
        // With no lives to spare, a team's first death takes it out of the alive teams.
        menu.gameSettings.numberOfLives = 0;
        MenuSingleton.instance.lobbyController.GameStarted();
        GameModel game = GlobalModel.getInstance().currentGame;
        PlayerManager manager = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        manager.PlayerDied(InGame(0));
        Assert.Equal("Blue", Assert.Single(game.GetAliveTeams()).name);
        Assert.Equal(1, game.livesLost[0]);
        manager.PlayerDied(InGame(1));
        Assert.Empty(game.GetAliveTeams());
    }

    [Fact]
    public void RaceIsCompletedWhenEveryPlayerHasFinished() {
        PlayOffline(RuntimePlatform.LinuxPlayer);
        MenuSingleton.instance.lobbyController.SetGameMode(GameMode.Race);
        // A bare level with only an id and a name, every other field null, replaces the loaded one
        // before the race starts.
        menu.loadedLevel = new LevelAssetModel(new Level("menutest", "Menu test", null, null, null, null, null, null, null, null, null));
        MenuSingleton.instance.lobbyController.GameStarted();
        GameModel game = GlobalModel.getInstance().currentGame;
        PlayerManager manager = new GameObject("PlayerManager").AddComponent<PlayerManager>();
        InGame(0).raceLapTimes = new List<float> { 10, 11, 12 };
        InGame(0).stats.fuel = 5;
        // The result sums the lap times, 10 + 11 + 12 = 33, and carries the player's fuel of 5.
        RaceResult result = InGame(0).CalculateRaceResult();
        Assert.Equal(("Player 1", 33f, 5f), (result.username, result.totalTime, result.fuel));
        manager.RaceCompleted(InGame(0), result);
        // One finisher out of two is not enough; the race counts as complete only after the second
        // player's result.
        Assert.False(game.HasAllPlayersCompletedRace());
        InGame(1).raceLapTimes = new List<float> { 20, 20, 20 };
        manager.RaceCompleted(InGame(1), InGame(1).CalculateRaceResult());
        Assert.True(game.HasAllPlayersCompletedRace());
    }

    [Fact]
    public void LogoutKeepsOnlyLocalPlayersAndShowsLogin() {
        PlayOffline(RuntimePlatform.Android);
        // A user built with 60 as its last argument, plus a remote player, team entry and client
        // added by hand, set up an online session.
        UserManager.instance.mainUser = new GfUser("token", "idtoken", "u1", "ann", 60);
        menu.online = true;
        menu.screen = MenuModel.Screen.OnlineMenu;
        menu.players["remote"] = new UserModel("remote", "Bob");
        menu.teams[0].members.Add("remote");
        menu.clients["remote"] = new ClientModel();
        // Logout strips everything that is not local while keeping the local player.
        GameObject.Find("MenuBarView").GetComponent<MenuBarView>().Logout();
        Assert.Equal(MenuModel.Screen.Login, menu.screen);
        Assert.False(menu.online);
        Assert.Null(UserManager.instance.mainUser);
        Assert.Equal(new[] { Player(0).userId }, menu.players.Keys);
        Assert.Equal(new[] { Player(0).userId }, menu.teams[0].members);
        Assert.Equal(new[] { "me" }, menu.clients.Keys);
    }

    [Fact]
    public void ExpiredLoginIsLoggedOut() {
        PlayOffline(RuntimePlatform.Android);
        // This is the same online state with 0 as the user's last argument, and one menu frame is
        // enough for the user to be logged out.
        UserManager.instance.mainUser = new GfUser("token", "idtoken", "u1", "ann", 0);
        menu.online = true;
        menu.screen = MenuModel.Screen.OnlineMenu;
        EngineHost.Frame();
        Assert.Null(UserManager.instance.mainUser);
        Assert.Equal(MenuModel.Screen.Login, menu.screen);
    }
}
