/// <summary>
/// Logs the user out: clears the party members through PlayerMenuController, sets the menu offline,
/// drops UserManager's main user and returns the menu to the Login screen.
/// </summary>
public class OnlineMenuController {
    private MenuModel menu;
    private PlayerMenuController playerMenuController;

    public OnlineMenuController(MenuModel menu, NetworkService networkService, PlayerMenuController playerMenuController) {
        this.menu = menu;
        this.playerMenuController = playerMenuController;
    }

    public void Logout() {
        playerMenuController.ResetPartyMembers();
        menu.online = false;
        UserManager.instance.mainUser = null;
        menu.screen = MenuModel.Screen.Login;
    }
}
