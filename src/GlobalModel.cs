/*
 * Keeps a single lazily created GlobalModel holding the menu's state and the current game. It
 * builds a fresh GameModel from the menu's choices.
 */
using System;
using System.Collections.Generic;

public class GlobalModel {
    private static GlobalModel instance;

    public MenuModel menuModel = new MenuModel();
    public GameModel currentGame;

    public static GlobalModel getInstance() {
        if (instance == null) {
            instance = new GlobalModel();
        }
        return instance;
    }

    /// <summary>
    /// Creates the current game from the players, teams, settings and level chosen in the menu.
    /// </summary>
    public void StartNewGame() {
        GameModel game = new GameModel();
        game.gameId = Guid.NewGuid().ToString();
        game.gameSettings = menuModel.gameSettings.Copy();
        game.loadedLevel = menuModel.loadedLevel;
        game.networked = menuModel.networkSession != null;
        // An offline game counts as the server; online, the session's isServer decides.
        game.server = !game.networked || menuModel.networkSession.isServer;
        // The game takes the menu's teams list itself, not a new list.
        game.teams = menuModel.teams;
        game.livesRemaining = new int[game.teams.Count];
        game.livesLost = new int[game.teams.Count];
        for (int team = 0; team < game.teams.Count; team++) {
            game.livesRemaining[team] = (int)game.gameSettings.numberOfLives;
        }

        foreach (UserModel user in menuModel.players.Values) {
            PlayerInfo player = new PlayerInfo();
            player.userId = user.userId;
            player.nickname = user.nickname;
            player.team = user.team;
            // teamMember is the user's position in its team's member list. A team index outside
            // teams throws.
            player.teamMember = game.teams[user.team].members.IndexOf(user.userId);
            // A user counts as local if any local player has the same user id.
            foreach (LocalPlayerModel localPlayer in menuModel.localPlayers) {
                if (localPlayer.user.userId == user.userId) {
                    player.local = true;
                    player.localCamera = localPlayer.localCamera;
                }
            }
            game.players[user.userId] = player;
        }
        currentGame = game;
    }
}
