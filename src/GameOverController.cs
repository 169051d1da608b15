/*
 * Handles the game-over screen choices: rematch, return to the lobby, or leave the party. It also
 * handles the moves forced by other players' actions, changing the menu screen and sending network
 * messages as needed.
 */
using UnityEngine;

public class GameOverController {

	private MenuModel menu;
	private NetworkService networkService;

	public GameOverController(MenuModel menu, NetworkService networkService) {
		this.menu = menu;
		this.networkService = networkService;
	}

    public void Rematch() {
        // Starts the lobby countdown directly, without reading or changing this controller's menu
        // state.
        MenuSingleton.instance.lobbyController.StartGameCountdown();
    }	

    public void Lobby() {
        // Only online games notify other players before switching to the lobby.
        if (menu.online) {
            Debug.Log("Leaving game over screen -- telling other players they need to go to lobby too!");
            networkService.SendGoingToLobby();
        }
		
		menu.screen = MenuModel.Screen.GameLobby;
	}
	
	public void OtherPlayerWentToLobby() {
		// All players must return to lobby to make a rematch possible
		Debug.Log ("OtherPlayerWentToLobby -- we need to go to lobby too!");
		// The network service is told about the forced move before the screen changes.
		networkService.ForcedToLobby ();
        menu.screen = MenuModel.Screen.GameLobby;
	}

	// All players  must stay in the lobby so that we can play a Rematch
	public void OtherPlayerLeftParty() {
		Debug.Log ("OtherPlayerLeftParty -- we need to go to lobby as we cannot start a rematch now!");
		networkService.ForcedToLobby ();
		menu.screen = MenuModel.Screen.GameLobby;
	}
	

    public void Leave() {
        if (menu.online) {
            networkService.SendPlayerLeavingParty();
        }
        // The selected level is cleared in both the online and offline paths.
        menu.selectedLevel = null;

        if (menu.online) {
			menu.screen = MenuModel.Screen.OnlineMenu;
			// Reads networkSession.isServer, so an online leave needs a non-null network session.
			networkService.LeaveNetworkGame(menu.networkSession.isServer);
		} else {
			menu.screen = MenuModel.Screen.LevelSelector;
		}
	}
}
