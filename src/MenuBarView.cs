/*
 * Keeps the top menu bar in step with the shared MenuModel and routes its buttons and the Escape
 * key to the menu controllers. Update refreshes the player labels and button captions every frame
 * and hides the bar on the login and game-starting screens. Escape dispatches a back action chosen
 * by the current screen.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuBarView : MonoBehaviour {
    public Text firstPlayerLabel;
    public Text secondPlayerLabel;
    public Text secondPlayerButton;
    public Text changeOnlineOfflineButton;

    // Update is called once per frame
    void Update() {
        MenuModel menuModel = GlobalModel.getInstance().menuModel;
        if (menuModel.screen != MenuModel.Screen.Login && menuModel.screen != MenuModel.Screen.GameStarting) {
            transform.GetChild(0).gameObject.SetActive(true);
            // Assumes at least one local player whenever the bar is visible.
            firstPlayerLabel.text = menuModel.localPlayers[0].user.nickname;
            if (menuModel.localPlayers.Count == 2) {
                secondPlayerButton.text = "Remove";
                secondPlayerLabel.text = menuModel.localPlayers[1].user.nickname;
            } else {
                secondPlayerButton.text = "Add";
                secondPlayerLabel.text = "No second player";
            }
            if (menuModel.online) {
                changeOnlineOfflineButton.text = "Logout";
            } else {
                changeOnlineOfflineButton.text = "Login";
            }
        } else {
            transform.GetChild(0).gameObject.SetActive(false);
        }

        // Escape on the login screen returns to the logo scene; screens without a case, such as
        // GameStarting, ignore it.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            switch (menuModel.screen) {
                case MenuModel.Screen.Login:
                    SceneManager.LoadScene("LogoScreen");
                    break;
                case MenuModel.Screen.GameLobby:
                    MenuSingleton.instance.lobbyController.Leave();
                    break;
                case MenuModel.Screen.GameOver:
                    MenuSingleton.instance.gameOverController.Lobby();
                    break;
                case MenuModel.Screen.LevelSelector:
                    MenuSingleton.instance.levelSelectorController.Back();
                    break;
                case MenuModel.Screen.OnlineMenu:
                    Logout();
                    break;
                default:
                    break;
            }
        }
    }

    public void Logout() {
        // The lobby is left before the online session is logged out.
        MenuSingleton.instance.lobbyController.Leave();
        MenuSingleton.instance.onlineMenuController.Logout();
    }

    public void ToggleSecondPlayer() {
        MenuModel menuModel = GlobalModel.getInstance().menuModel;
        // Any count other than one takes the remove branch.
        if (GlobalModel.getInstance().menuModel.localPlayers.Count == 1) {
            // The player is added before the join message so that index 1 already exists when it
            // is read.
            MenuSingleton.instance.playerController.AddSecondPlayer();
            if (menuModel.networkSession != null) {
                NetworkService.instance.SendPlayerJoined(GlobalModel.getInstance().menuModel.localPlayers[1].user);
            }
        } else {
            if (menuModel.networkSession != null) {
                // The leave message is sent before removal, while the second player is still at
                // index 1.
                NetworkService.instance.SendPlayerLeft(GlobalModel.getInstance().menuModel.localPlayers[1].user);
            }
            MenuSingleton.instance.playerController.RemoveSecondPlayer();
        }
        // Runs in both cases, after the player list has changed.
        MenuSingleton.instance.lobbyController.UpdateTeamsOverNetworkIfRequired();
    }

    public void QuitGame() {
        ExitGameDialogBox.AskToQuit();
    }

    public void GoToCreditsScreen() {
        SceneManager.LoadScene("Credits");
    }

}
