/*
 * Builds the Menu scene: a MenuSingleton object carrying LevelService, one canvas, an exit dialog
 * and a GUIEventSystem. The canvas children are added in a fixed order: login, level views, game
 * over view, then menu bar. That order is the hierarchy order Program.Find walks, which matters
 * for names used twice, such as LeaveButton in the game over panel and the lobby.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameHost {

// The Menu scene: login, menu bar, exit dialog, event system; the level views and game over view come from their hooks.
public static partial class SceneBuilders {

	// example/MenuLevels.cs
	static partial void BuildLevelViews(GameObject canvas);

	// example/GameOverScene.cs
	static partial void BuildGameOverView(GameObject canvas);

	static void BuildMenu() {
		GameObject menu = Node("MenuSingleton", null);
		menu.AddComponent<LevelService>();
		menu.AddComponent<MenuSingleton>();

		GameObject canvas = Node("Canvas", null);
		BuildLoginView(canvas);
		BuildLevelViews(canvas);
		BuildGameOverView(canvas);
		BuildMenuBar(canvas);

		// Only the dialog child starts inactive; the ExitGameDialogBox object itself stays active.
		ExitGameDialogBox exit = Node("ExitGameDialogBox", canvas).AddComponent<ExitGameDialogBox>();
		GameObject dialog = Node("ExitDialog", exit.gameObject);
		Label("ExitQuestion", dialog, "Exit the game?");
		Press("ExitButton", dialog).onClick.AddListener(exit.ExitGameImmediately);
		Press("ReturnToGameButton", dialog).onClick.AddListener(exit.ReturnToGame);
		dialog.SetActive(false);

		BuildEventSystem<GUIEventSystem>();
	}

	static void BuildLoginView(GameObject canvas) {
		// LoginView keeps the error and logging-in labels, three fields and four of the buttons.
		// The play offline and home page buttons are wired but not stored.
		LoginView login = Node("LoginView", canvas).AddComponent<LoginView>();
		GameObject panel = Node("LoginPanel", login.gameObject);
		login.error = Label("Error", panel, "");
		login.emailField = Field("EmailField", panel, "Username or email");
		login.emailOrUsernameField = Field("EmailOrUsernameField", panel, "Enter your email");
		login.passwordField = Field("PasswordField", panel, "Password");
		login.login = Press("LoginButton", panel);
		login.login.onClick.AddListener(login.Login);
		login.createAccountInGame = Press("CreateAccountButton", panel);
		login.createAccountInGame.onClick.AddListener(login.OnCreateAccountInGameClicked);
		login.signup = Press("SignUpButton", panel);
		login.signup.onClick.AddListener(login.SignUp);
		login.forgot = Press("ForgotButton", panel);
		login.forgot.onClick.AddListener(login.ForgotPassword);
		Press("PlayOfflineButton", panel).onClick.AddListener(login.PlayOffline);
		Press("HomePageButton", panel).onClick.AddListener(login.OpenHomePage);
		login.loggingIn = Label("LoggingIn", panel, "");
		login.loggingIn.gameObject.SetActive(false);
	}

	/// <summary>
	/// Makes an InputField whose placeholder is a child Text holding the given hint.
	/// </summary>
	static InputField Field(string name, GameObject parent, string placeholder) {
		InputField field = Node(name, parent).AddComponent<InputField>();
		field.placeholder = Label("Placeholder", field.gameObject, placeholder);
		return field;
	}

	/// <summary>
	/// For the second player and login/logout buttons, the view stores each button's Text child
	/// rather than the button. The whole bar panel starts inactive.
	/// </summary>
	static void BuildMenuBar(GameObject canvas) {
		MenuBarView bar = Node("MenuBarView", canvas).AddComponent<MenuBarView>();
		GameObject panel = Node("MenuBar", bar.gameObject);
		bar.firstPlayerLabel = Label("FirstPlayerLabel", panel, "");
		bar.secondPlayerLabel = Label("SecondPlayerLabel", panel, "");
		Button second = Press("SecondPlayerButton", panel);
		second.onClick.AddListener(bar.ToggleSecondPlayer);
		bar.secondPlayerButton = Label("SecondPlayerText", second.gameObject, "");
		Button loginLogout = Press("LoginLogoutButton", panel);
		loginLogout.onClick.AddListener(bar.Logout);
		bar.changeOnlineOfflineButton = Label("LoginLogoutText", loginLogout.gameObject, "");
		Press("CreditsButton", panel).onClick.AddListener(bar.GoToCreditsScreen);
		Press("QuitButton", panel).onClick.AddListener(bar.QuitGame);
		panel.SetActive(false);
	}
}

}
