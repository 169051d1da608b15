/*
 * Builds every object of the Game scene in one call. A LevelManager gets the ship, cannon, gate,
 * magnet, powerup and water objects. Then come standalone objects for players, pixel level, shots
 * and start sound, two follow cameras sharing one HUD, a canvas with the in-game menu and touch
 * controls, and the race trail. RegisterAll wires BuildGame to the Game scene.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameHost {

// The Game scene: the level's manager and prefabs, water, terrain, shots, players, cameras with the HUD,
// the in-game menu, the touch controls and the race trail.
public static partial class SceneBuilders {

	// example/PlayerPrefabs.cs
	static partial void BuildPlayerPrefabs(LevelManager levelManager);

	static partial void BuildGame() {
		LevelManager levels = Node("LevelManager", null).AddComponent<LevelManager>();
		// The ship prefabs go onto the LevelManager first, through the partial hook whose body
		// lives with the player prefabs.
		BuildPlayerPrefabs(levels);

		levels.fixedCannonPrefab = EngineHost.Prefab("FixedCannon");
		FixedCannonBehaviour cannon = levels.fixedCannonPrefab.AddComponent<FixedCannonBehaviour>();
		cannon.shotSpeed = 100;

		levels.raceGatePrefab = EngineHost.Prefab("RaceGate");
		levels.raceGatePrefab.AddComponent<RaceGateBehaviour>();
		levels.raceGatePrefab.AddComponent<BoxCollider2D>().isTrigger = true;
		levels.raceGatePrefab.AddComponent<AudioSource>();

		levels.magnetArea = EngineHost.Prefab("Magnet");
		MagnetBehaviour magnet = levels.magnetArea.AddComponent<MagnetBehaviour>();
		CircleCollider2D magnetField = levels.magnetArea.AddComponent<CircleCollider2D>();
		magnetField.isTrigger = true;
		// The radius is read right after AddComponent, so the collider takes whatever range
		// MagnetBehaviour starts with.
		magnetField.radius = magnet.range;

		levels.powerupPrefab = EngineHost.Prefab("Powerup");
		PowerupBehaviour powerup = levels.powerupPrefab.AddComponent<PowerupBehaviour>();
		// There are five children, one per powerup field, so the order here decides which child is
		// powerupType1 through powerupType5.
		powerup.powerupType1 = Node("Shield", powerup.gameObject);
		powerup.powerupType2 = Node("Fuel", powerup.gameObject);
		powerup.powerupType3 = Node("Ammo", powerup.gameObject);
		powerup.powerupType4 = Node("Special", powerup.gameObject);
		powerup.powerupType5 = Node("ExtraLife", powerup.gameObject);
		levels.powerupPrefab.AddComponent<NetworkView>();
		levels.powerupPrefab.AddComponent<AudioSource>();
		CircleCollider2D pod = levels.powerupPrefab.AddComponent<CircleCollider2D>();
		pod.isTrigger = true;
		pod.radius = 8;

		levels.targetingCannonPrefab = EngineHost.Prefab("TargetingCannon");
		levels.targetingCannonPrefab.AddComponent<TargetingCannonBehaviour>();
		levels.targetingCannonPrefab.AddComponent<NetworkView>();
		levels.targetingCannonPrefab.AddComponent<NetworkSynchCustomDataTargetingCannon>();

		levels.waterQuad = Node("Water", null);
		// The water is scaled to the default level size, the same extents the cameras below are
		// clamped to.
		levels.waterQuad.transform.localScale = new Vector3(GameConstants.GF2_LEVEL_DEFAULT_XSIZE, GameConstants.GF2_LEVEL_DEFAULT_YSIZE, 1);
		levels.waterQuad.AddComponent<Renderer>();
		levels.waterQuad.AddComponent<WaterLevelBehaviour>();

		GameObject players = Node("PlayerManager", null);
		players.AddComponent<NetworkView>();
		players.AddComponent<PlayerManager>();
		Node("PixelLevel", null).AddComponent<PixelLevel>();
		Node("ShotManager", null).AddComponent<ShotManager>();
		GameObject sound = Node("StartGameSound", null);
		sound.AddComponent<AudioSource>();
		sound.AddComponent<StartGameSound>();

		HUD hud = BuildHUD();
		// Builds two cameras, numbered 0 and 1, that share one HUD. Each is clamped to half the
		// default level size on either side of the origin. For example, were the X size 1000, the
		// range would be -500 to 500.
		for (int i = 0; i < 2; i++) {
			CameraFollowBehaviour follow = Node("Camera" + i, null).AddComponent<CameraFollowBehaviour>();
			follow.gameObject.AddComponent<Camera>();
			follow.cameraNumber = i;
			follow.hud = hud;
			follow.cameraMinX = -GameConstants.GF2_LEVEL_DEFAULT_XSIZE / 2;
			follow.cameraMaxX = GameConstants.GF2_LEVEL_DEFAULT_XSIZE / 2;
			follow.cameraMinY = -GameConstants.GF2_LEVEL_DEFAULT_YSIZE / 2;
			follow.cameraMaxY = GameConstants.GF2_LEVEL_DEFAULT_YSIZE / 2;
		}

		GameObject canvas = Node("GameCanvas", null);
		BuildInGameMenu(canvas);
		BuildTouchControls(canvas);
		// The game uses the TouchFriendlyEventSystem base type itself as the event system's
		// script.
		BuildEventSystem<TouchFriendlyEventSystem>();

		GameObject trail = Node("RaceTrail", null);
		trail.AddComponent<LineRenderer>();
		trail.AddComponent<PrepareRaceTrail>();
	}

	/// <summary>
	/// Builds the HUD as a prefab with a Canvas and four sliders, then returns its HUD component so
	/// the cameras can share it.
	/// </summary>
	static HUD BuildHUD() {
		GameObject prefab = EngineHost.Prefab("HUD");
		prefab.AddComponent<Canvas>();
		HUD hud = prefab.AddComponent<HUD>();
		hud.shield = Node("Shield", prefab).AddComponent<Slider>();
		hud.fuel = Node("Fuel", prefab).AddComponent<Slider>();
		hud.ammo = Node("Ammo", prefab).AddComponent<Slider>();
		hud.special = Node("Special", prefab).AddComponent<Slider>();
		return hud;
	}

	static void BuildInGameMenu(GameObject canvas) {
		// The toggle button is made on the canvas, not inside the menu, so deactivating the menu
		// below leaves the toggle visible. Its Image and the two colours go to InGameMenu.
		Button toggle = Press("MenuButton", canvas);
		InGameMenu menu = Node("InGameMenu", canvas).AddComponent<InGameMenu>();
		toggle.onClick.AddListener(menu.ToggleMenu);
		menu.toggleMenuButton = toggle.gameObject.AddComponent<Image>();
		menu.toggleMenuButtonInBackground = new Color(1, 1, 1, 0.3f);
		menu.toggleMenuButtonInForeground = Color.white;

		Button music = Press("MusicButton", menu.gameObject);
		music.onClick.AddListener(menu.ToggleMusic);
		menu.toggleMusicText = Label("MusicText", music.gameObject, "");
		Button gyro = Press("GyroButton", menu.gameObject);
		gyro.onClick.AddListener(menu.ToggleGyro);
		menu.toggleGyroText = Label("GyroText", gyro.gameObject, "");
		Press("EndGameButton", menu.gameObject).onClick.AddListener(menu.EndGame);

		menu.rotationSpeedSlider = Node("RotationalSpeed", menu.gameObject);
		Slider slider = menu.rotationSpeedSlider.AddComponent<Slider>();
		// The slider runs from 4000 to 20000. The listener ignores the passed value and calls
		// OnValueChanged on the RotationalSpeed that sits on the same object.
		slider.minValue = 4000;
		slider.maxValue = 20000;
		RotationalSpeed speed = menu.rotationSpeedSlider.AddComponent<RotationalSpeed>();
		slider.onValueChanged.AddListener(value => speed.OnValueChanged());
		menu.gameObject.SetActive(false);
	}

	/// <summary>
	/// TouchControls keeps its six buttons in static fields, so each build of the Game scene
	/// replaces them. UpdateControlsLayout runs only after all six are set.
	/// </summary>
	static void BuildTouchControls(GameObject canvas) {
		GameObject controls = Node("TouchControls", canvas);
		TouchControls.rotateLeft = Node("RotateLeft", controls).AddComponent<Touchable>();
		TouchControls.rotateRight = Node("RotateRight", controls).AddComponent<Touchable>();
		TouchControls.thrust = Node("Thrust", controls).AddComponent<Touchable>();
		TouchControls.fire = Node("Fire", controls).AddComponent<Touchable>();
		TouchControls.fireSecondary = Node("FireSecondary", controls).AddComponent<Touchable>();
		TouchControls.weaponCycle = Node("WeaponCycle", controls).AddComponent<Touchable>();
		TouchControls.UpdateControlsLayout();
	}
}

}
