/*
 * Registers one builder per scene name with EngineHost and holds the helpers every builder uses.
 * Node makes a named object, optionally parented, and Label and Press add a Text or a Button to
 * one. It also builds the scenes shown before the menu, setting their components and button
 * listeners.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace GameHost {

// The scenes before the menu: black screen, best-before warning, network service, logo, credits.
public static partial class SceneBuilders {

	public static void RegisterAll() {
		// BlackScreen is registered by a literal name that matches Main's EngineHost.Start call;
		// the other scenes use Scenes names.
		EngineHost.RegisterScene("BlackScreen", BuildBlackScreen);
		EngineHost.RegisterScene(Scenes.CheckBestBefore, BuildWarningIfOldVersion);
		EngineHost.RegisterScene(Scenes.CreateNetworkService, BuildCreateNetworkService);
		EngineHost.RegisterScene(Scenes.Logo, BuildLogoScreen);
		EngineHost.RegisterScene(Scenes.Credits, BuildCredits);
		EngineHost.RegisterScene(Scenes.NewMenuSystem, BuildMenu);
		EngineHost.RegisterScene(Scenes.Game, () => BuildGame());
	}

	// example/GameScene.cs
	static partial void BuildGame();

	// A new object, under parent when one is given.
	static GameObject Node(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		if (parent != null) {
			go.transform.SetParent(parent.transform);
		}
		return go;
	}

	/// <summary>
	/// Label and Press return the added component, so callers reach the object through its
	/// gameObject.
	/// </summary>
	static Text Label(string name, GameObject parent, string text) {
		Text label = Node(name, parent).AddComponent<Text>();
		label.text = text;
		return label;
	}

	static Button Press(string name, GameObject parent) {
		return Node(name, parent).AddComponent<Button>();
	}

	// The UI's event system, with the scene's script that chooses its input module.
	static void BuildEventSystem<T>() where T : TouchFriendlyEventSystem {
		GameObject events = Node("EventSystem", null);
		// Both a standalone and a touch input module are added. Because T must be a
		// TouchFriendlyEventSystem, GUIEventSystem in the menu has to derive from it.
		events.AddComponent<EventSystem>();
		events.AddComponent<StandaloneInputModule>();
		events.AddComponent<TouchInputModule>();
		events.AddComponent<T>();
	}

	/// <summary>
	/// The black screen is a single image with the fading script and the script that advances to
	/// the next scene.
	/// </summary>
	static void BuildBlackScreen() {
		GameObject black = Node("BlackScreen", null);
		black.AddComponent<Image>();
		black.AddComponent<FadingBlackScreen>();
		black.AddComponent<GoToNextScene>();
	}

	static void BuildWarningIfOldVersion() {
		CheckIfBestBeforeDateHasPassed check = Node("BestBeforeCheck", null).AddComponent<CheckIfBestBeforeDateHasPassed>();
		// best before the month after the beta ended (ClickOkOnBetaScreen's 2015-12-31)
		check.expiryYear = 2016;
		check.expiryMonth = 1;
		// The warning canvas starts inactive. Its Canvas becomes the check's showMessage, and
		// Continue calls ContinueToMainMenu.
		GameObject canvas = Node("WarningCanvas", null);
		check.showMessage = canvas.AddComponent<Canvas>();
		Label("WarningText", canvas, "This version of the game is too old. Please download the latest version.");
		Press("ContinueButton", canvas).onClick.AddListener(check.ContinueToMainMenu);
		canvas.SetActive(false);

		Button ok = Press("BetaOkButton", Node("BetaCanvas", null));
		// AddComponent runs inside the argument, so the listener is ContinueToGame on the
		// component just added to this same button.
		ok.onClick.AddListener(ok.gameObject.AddComponent<ClickOkOnBetaScreen>().ContinueToGame);
	}

	static void BuildCreateNetworkService() {
		// Makes the objects not tied to a screen: the network service, analytics, constants and
		// music.
		GameObject network = Node("NetworkService", null);
		network.AddComponent<NetworkView>();
		network.AddComponent<NetworkService>();
		Node("AnalyticsReporter", null).AddComponent<AnalyticsReporter>();
		Node("GameConstants", null).AddComponent<GameConstants>();
		GameObject music = Node("Music", null);
		music.AddComponent<AudioSource>();
		music.AddComponent<Music>();
	}

	static void BuildLogoScreen() {
		LogoScreen logo = Node("LogoScreen", null).AddComponent<LogoScreen>();
		GameObject canvas = Node("Canvas", null);
		GameObject background = Node("Background", canvas);
		background.AddComponent<RectTransform>();
		background.AddComponent<Image>();
		// The background fits a 16:9 aspect. The button group gets a 1920 by 1080 minimum and a
		// 1.5 scale factor.
		FitOnScreenGivenAspect fit = background.AddComponent<FitOnScreenGivenAspect>();
		fit.aspectX = 16;
		fit.aspectY = 9;
		ScaleXYTimesNIfLargeScreen buttons = Node("Buttons", canvas).AddComponent<ScaleXYTimesNIfLargeScreen>();
		buttons.minWidth = 1920;
		buttons.minHeight = 1080;
		buttons.scaleFactor = 1.5f;
		Press("PlayButton", buttons.gameObject).onClick.AddListener(logo.LoadMainMenu);
		Press("CreditsButton", buttons.gameObject).onClick.AddListener(logo.LoadCredits);

		MessageOfTheDay motd = Node("MessageOfTheDay", canvas).AddComponent<MessageOfTheDay>();
		motd.textObject = Label("MessageText", motd.gameObject, "");
		// Adding a Button to each Text's own object makes the message and version labels
		// clickable.
		motd.textObject.gameObject.AddComponent<Button>().onClick.AddListener(motd.GoToHomePage);
		motd.textObjectVersionNumber = Label("VersionText", motd.gameObject, "");
		motd.textObjectVersionNumber.gameObject.AddComponent<Button>().onClick.AddListener(motd.GoToVersionUpdatePage);

		Label("CreditLine", canvas, "").gameObject.AddComponent<ShowShortCreditLine>();

		WebLinkScript links = Node("WebLinks", canvas).AddComponent<WebLinkScript>();
		Press("FacebookLink", links.gameObject).onClick.AddListener(links.GoToFacebookPage);
		Press("TwitterLink", links.gameObject).onClick.AddListener(links.GoToTwitterPage);
		Press("DownloadLink", links.gameObject).onClick.AddListener(links.GoToDownloadPage);

		GameObject copyright = Node("Copyright", null);
		copyright.AddComponent<TextMesh>().text = "(c) Alex Miller & Sam Carter";
		copyright.AddComponent<CopyrightTextClick>();
	}

	static void BuildCredits() {
		CreditsController credits = Node("CreditsController", null).AddComponent<CreditsController>();
		GameObject canvas = Node("Canvas", null);
		GameObject scrolling = Node("CreditsText", canvas);
		scrolling.AddComponent<RectTransform>();
		scrolling.AddComponent<Text>().text = "A game by Alex Miller & Sam Carter";
		scrolling.AddComponent<CreditScrollingUpwards>();
		Press("BackButton", canvas).onClick.AddListener(credits.ExitToMainMenu);
		Press("ResetControlsButton", canvas).onClick.AddListener(credits.ResetGameControls);
	}
}

}
