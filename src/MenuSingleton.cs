/*
 * Creates the menu controllers at scene start and exposes them through a static instance. Each
 * controller shares the global MenuModel, and most also share the NetworkService. If no
 * NetworkService exists yet, the CreateNetworkService scene is loaded instead, and this component
 * neither sets instance nor creates controllers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MenuSingleton : MonoBehaviour {
    public static MenuSingleton instance { get; private set; }

    public LoginController loginController { get; private set; }
    public OnlineMenuController onlineMenuController { get; private set; }
    public LevelSelectorController levelSelectorController { get; private set; }
    public LobbyController lobbyController { get; private set; }
    public GameController gameController { get; private set; }
    public GameOverController gameOverController { get; private set; }
    public PlayerMenuController playerController { get; private set; }

    // Use this for initialization
    void Awake() {
        NetworkService networkService = NetworkService.instance;
        if (networkService == null) {
            SceneManager.LoadScene("CreateNetworkService");
        } else {
            instance = this;
            // LevelService is read from the same GameObject, so it must sit beside this component.
            LevelService levelService = GetComponent<LevelService>();
            MenuModel menuModel = GlobalModel.getInstance().menuModel;
            levelSelectorController = new LevelSelectorController(menuModel, networkService, levelService);
            lobbyController = new LobbyController(menuModel, networkService);
            gameController = new GameController(menuModel, networkService);
            gameOverController = new GameOverController(menuModel, networkService);
            // playerController is built before loginController and onlineMenuController, which
            // both take it as an argument.
            playerController = new PlayerMenuController(menuModel, networkService);
            loginController = new LoginController(menuModel, playerController);
            onlineMenuController = new OnlineMenuController(menuModel, networkService, playerController);
        }
    }

}
