/*
 * Ends a match by switching the menu screen to GameOver. When a network session exists, it also
 * sends a game-ended message. EndGame and CancelGame behave the same way.
 */
using UnityEngine;

public class GameController {

	private MenuModel menu;
	private NetworkService networkService;

    public GameController(MenuModel menu, NetworkService networkService) {
		this.menu = menu;
		this.networkService = networkService;
	}

    public void EndGame() {	
        GameEnded();
        if (menu.networkSession != null) {
            networkService.SendGameEnded();
        }
    }

    public void CancelGame() {
        GameEnded();
        if (menu.networkSession != null) {
            networkService.SendGameEnded();
        }
    }

    /// <summary>
    /// Changes only the screen and sends nothing over the network.
    /// </summary>
    public void GameEnded() {
		menu.screen = MenuModel.Screen.GameOver;
    }

}
