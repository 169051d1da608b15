/// <summary>
/// Keeps the menu's party in step with the local players. ResetPartyMembers empties the player map,
/// every team's member list and the clients, then re-adds each local player. The second local
/// player can be added and removed again. Each addition goes through AddToParty, which indexes the
/// teams by the user's team number.
/// </summary>
public class PlayerMenuController {
    private MenuModel menu;

    public PlayerMenuController(MenuModel menu, NetworkService networkService) {
        this.menu = menu;
    }

    /// <summary>
    /// The party is made of the local players only.
    /// </summary>
    public void ResetPartyMembers() {
        menu.players.Clear();
        foreach (TeamModel team in menu.teams) {
            team.members.Clear();
        }
        menu.clients.Clear();
        menu.clients["me"] = new ClientModel();
        foreach (LocalPlayerModel localPlayer in menu.localPlayers) {
            AddToParty(localPlayer.user);
        }
    }

    public void AddSecondPlayer() {
        LocalPlayerModel secondPlayer = new LocalPlayerModel();
        secondPlayer.localCamera = 1;
        secondPlayer.user = new UserModel(DeviceId.Get() + "lp2", "Player 2");
        // In a race both local players go on team 0; in any other mode the second player joins
        // team 1.
        secondPlayer.user.team = menu.gameSettings.gameMode == GameMode.Race ? 0 : 1;
        menu.localPlayers.Add(secondPlayer);
        AddToParty(secondPlayer.user);
    }

    public void RemoveSecondPlayer() {
        UserModel user = menu.localPlayers[1].user;
        menu.localPlayers.RemoveAt(1);
        menu.players.Remove(user.userId);
        menu.teams[user.team].members.Remove(user.userId);
    }

    private void AddToParty(UserModel user) {
        menu.players[user.userId] = user;
        menu.teams[user.team].members.Add(user.userId);
    }
}
