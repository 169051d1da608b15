/*
 * Applies level choices for the menu. Choosing a new level clears every client's loaded flag,
 * notifies the network session if one exists and starts loading; every choice then returns to the
 * lobby. Local and remote load completions mark clients as loaded only when they match the
 * selected level, so loads for a superseded choice change nothing.
 */
using UnityEngine;

public class LevelSelectorController 
{
    private MenuModel menu;
	private NetworkService networkService;
	private LevelService levelService;

    public LevelSelectorController(MenuModel menu, NetworkService networkService, LevelService levelService) 
    {
		this.menu = menu;
		this.networkService = networkService;
		this.levelService = levelService;
    }

	public void SelectLevel(Level level) {
		// Re-selecting the current level skips reloading and keeps the clients' loaded flags.
		if (menu.selectedLevel == null || ! menu.selectedLevel.levelId.Equals (level.levelId)) {
			foreach (ClientModel c in menu.clients.Values) {
				c.levelLoaded = false;
			}
			if (menu.networkSession != null) {
				networkService.SendLevelSelected (level);
			}
			LoadLevel (level);
		}
		// Server always returns to lobby
		menu.screen = MenuModel.Screen.GameLobby;
        if (menu.online) {
            MenuSingleton.instance.lobbyController.AnnouncePublicly();
        }
	}
	
	public void Back() {
		// Without a selected level the screen stays as it is, but the lobby is left either way.
		if (menu.selectedLevel != null) {
			menu.screen = MenuModel.Screen.GameLobby;
	    }
        MenuSingleton.instance.lobbyController.Leave();
    }

    public void LoadLevel(Level level)
    {
		// Set before loading starts, so LoadLevelCompleted can recognise a load finished for an
		// earlier choice.
		menu.selectedLevel = level;
		levelService.LoadLevel(level, LoadLevelCompleted);
	}

    public void LoadLevelCompleted(LevelAssetModel level)
    {
        Debug.Log("Loaded levelId: " + level.info.levelId);
        Debug.Log("Level author is: " + level.GetLevelAuthor());

		if (menu.selectedLevel.levelId.Equals(level.info.levelId)) {
			menu.loadedLevel = level;
			// The local client is keyed as "me".
			menu.clients ["me"].levelLoaded = true;
			if (menu.networkSession != null) {
				networkService.SendLevelLoaded (level);
			}
		}
		// Reported even when the loaded level no longer matches the selection.
		AnalyticsReporter.ReportLevelLoaded (level.info.levelId);
	}

    public void RemoteLoadLevelCompleted(string clientId, string levelId) {
		if (menu.selectedLevel.levelId.Equals (levelId)) {

            // An unknown client id is logged and ignored rather than added.
            if (!menu.clients.ContainsKey(clientId)) {
                Debug.LogError("Got RemoteLoadLevelCompleted for clientId '" + clientId + "' and level '" + levelId + "' but cannot find client in client list");
                return;
            }

			menu.clients[clientId].levelLoaded = true;

            int c = 0;
            foreach(string cid in menu.clients.Keys) {
                Debug.Log("Client " + (c++) + " is: " + cid);
            }
            
		}

	}

}
