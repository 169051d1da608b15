/*
 * Tests that play the ship through the host by typing commands into Run, such as clicks, input
 * axes, key presses, slider moves and frame counts, and then checking ship components, the shared
 * managers and the menu screen. Every test begins at the level selector. Play then picks the
 * dogfight or the race and waits until the Game scene is running. Ship finds a ship by its team,
 * and ToGameOver waits for the result screen. Tests that change menu.gameSettings do so before
 * Play, so that the started game uses the new values.
 */
using System;
using System.IO;
using System.Reflection;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The ship played through the host: dogfight, race, in-game menu, game over; then the ship's rules.
public class ShipTests : GameTest {
	/// <summary>
	/// xUnit makes a new instance for each test, so each test starts from the level selector.
	/// </summary>
	public ShipTests() {
		ToLevelSelector();
	}

	// Twin Caves (dogfight, white against blue) or Canyon Run (race, one player) from the level selector into the game.
	void Play(bool race) {
		// Clicking SecondPlayerButton removes the second local player, leaving the one player the
		// race is played with.
		if (race) {
			Run("click SecondPlayerButton", "frames 1");
		}
		ToLobby(!race);
		// The 120 frames cover the countdown, so the scene must be Game by the time it is
		// asserted.
		Run("click StartGameButton", "frames 120");
		Assert.Equal("Game", EngineHost.sceneName);
	}

	/// <summary>
	/// Returns null when no object tagged GF2Player has that team, for example after blue has lost
	/// its last life; the dogfight test relies on this.
	/// </summary>
	static PlayerController Ship(int team) {
		foreach (GameObject ship in GameObject.FindGameObjectsWithTag("GF2Player")) {
			if (ship.GetComponent<PlayerController>().GetPlayerInfo().team == team) {
				return ship.GetComponent<PlayerController>();
			}
		}
		return null;
	}

	/// <summary>
	/// The test allows 400 frames for the game-over screen to appear; if it has not appeared by
	/// then, the test fails here.
	/// </summary>
	void ToGameOver() {
		Run("frames 400");
		Assert.Equal(MenuModel.Screen.GameOver, menu.screen);
	}

	[Fact]
	public void DogfightShipsFlyLandRefillShootAndLoseLivesUntilAWinnerIsShown() {
		// With one life, blue's life count reads 1 on the first pass of the loop below and 0 on
		// the second, and the second kill takes blue out of the game.
		menu.gameSettings.numberOfLives = 1;
		Play(false);
		PlayerController white = Ship(0);
		Assert.Equal(new Vector3(-98, 208, 0), white.transform.position);
		// The ship thrusts for 25 frames and coasts for 5, so it must have climbed above its start
		// height of 208 and burned some fuel, which the HUD slider shows.
		Run("axis ThrustA 1", "frames 25", "axis ThrustA 0", "frames 5");
		Assert.True(white.transform.position.y > 210 && white.GetFuelPercent() < 1);
		Assert.True(Program.Find("HUD(Clone)").transform.Find("Fuel").GetComponent<Slider>().value < 1);
		// 150 frames let the ship fall back and land, and landing refills the fuel to exactly
		// 100%.
		Run("frames 150");
		Assert.True(white.GetComponent<PlayerLandingBehaviour>().IsLanded());
		Assert.Equal(1, white.GetFuelPercent());
		Run("axis VerticalA 1", "frames 10", "axis VerticalA 0");
		Assert.Equal(2, GlobalModel.getInstance().currentGame.stats.ShotCount(ShotType.Shot));

		for (int life = 1; life >= 0; life--) {
			PlayerController blue = Ship(1);
			Assert.Equal(life, PlayerManager.instance.GetLifeCount(blue.GetPlayerInfo()));
			// Two missiles fired at blue's own position destroy it, and 120 frames allow time for
			// a respawn before the next pass of the loop.
			ShotManager.instance.ShootFrom(ShotType.Missile, blue.transform.position, 0, 0, Vector2.zero);
			ShotManager.instance.ShootFrom(ShotType.Missile, blue.transform.position, 0, 0, Vector2.zero);
			Run("frames 120");
		}
		Assert.Null(Ship(1));
		ToGameOver();
		Assert.Equal("White wins!", Text("Result"));
		Assert.Equal("Twin Caves", Text("LevelName"));
		Assert.StartsWith("\n\n2 shots\n", Text("GameStats"));
		Assert.EndsWith("0 ships\n2 ships\n", Text("GameStats"));
	}

	[Fact]
	public void RaceGatesInOrderThreeLapsSetALocalRecordShownInTheLobbyAndTheTrailOfTheNextRace() {
		Play(true);
		PlayerController ship = Ship(0);
		// The array is indexed by raceGateNumber, so the level's gates must be numbered from 0 to
		// 4.
		RaceGateBehaviour[] gates = new RaceGateBehaviour[5];
		foreach (GameObject root in EngineHost.Roots()) {
			RaceGateBehaviour gate = root.GetComponent<RaceGateBehaviour>();
			if (gate != null) {
				gates[gate.raceGateNumber] = gate;
			}
		}
		// through puts the body directly on a gate and stops it, then runs 10 frames so that the
		// pass can register.
		Action<int> through = number => {
			ship.GetComponent<Rigidbody2D>().position = gates[number].transform.position;
			ship.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
			Run("frames 10");
		};
		// Gate 2 taken first is out of order, so the next gate stays 1.
		through(2);
		Assert.Equal(1, ship.GetPlayerInfo().nextRaceGateNumber);
		// A lap is gates 1 to 4 in order; after lap n there are n lap times, and the RaceTime text
		// shows the first lap to two decimals.
		for (int lap = 1; lap <= 3; lap++) {
			for (int gate = 1; gate <= 4; gate++) {
				through(gate);
			}
			Assert.Equal(lap, ship.GetPlayerInfo().raceLapTimes.Count);
			Assert.Contains(string.Format("{0:0.00}", ship.GetPlayerInfo().raceLapTimes[0]), Program.Find("RaceTime").GetComponent<TextMesh>().text);
		}
		ToGameOver();
		Assert.Equal("New local record!", Text("Result"));
		Assert.Contains("DECanyonRun", PlayerPrefs.GetString(PlayerPrefsKeys.LocalRaceRecords));
		Run("click LobbyButton", "frames 2");
		// The lobby lists the new record as rank 1 with the player's name and total race time.
		Assert.StartsWith("1. Player 1  " + ship.GetPlayerInfo().CalculateRaceResult().totalTime.ToString("0.00"), Text("LocalRecords"));
		Run("click StartGameButton", "frames 120");
		// The next race shows the recorded run as a trail of 2000 points.
		Assert.Equal(2000, Program.Find("RaceTrail").GetComponent<LineRenderer>().positionCount);
	}

	[Fact]
	public void InGameMenuTogglesMusicAndGyroKeepsTheRotationSpeedAndEndsTheGame() {
		Play(false);
		Run("click MenuButton", "frames 1");
		Assert.Equal("Turn music off", Text("MusicText"));
		Run("click MusicButton", "click GyroButton", "frames 1");
		Assert.Equal("Turn music on", Text("MusicText"));
		Assert.Equal("Turn Gyro Off", Text("GyroText"));
		// While the gyro is on, the RotationalSpeed slider cannot be found, so Find throws;
		// turning the gyro off again makes it available to the slide command.
		Assert.Throws<ArgumentException>(() => Program.Find("RotationalSpeed"));
		Run("click MusicButton", "click GyroButton", "slide RotationalSpeed 5000", "frames 1");
		Assert.Equal("Turn music off", Text("MusicText"));
		Assert.Equal(5000, PlayerPrefs.GetFloat(PlayerPrefsKeys.RotationalSpeed, 0));
		Run("click MenuButton", "axis ThrustA 1", "frames 10", "axis HorizontalA 1", "frames 10");
		// Even with 5000 stored, a full right turn gives an angular velocity of -100, which the
		// test checks to three decimals.
		Assert.Equal(-100, Ship(0).GetComponent<Rigidbody2D>().angularVelocity, 3);
		Run("axis HorizontalA 0", "axis ThrustA 0", "click MenuButton", "click EndGameButton");
		ToGameOver();
		Assert.Equal("Escape was pressed!", Text("Result"));
	}

	[Fact]
	public void GameOverRematchStartsANewCountdownLobbyAndLeaveGoBack() {
		Play(false);
		Run("key Escape");
		ToGameOver();
		Run("click RematchButton");
		Assert.Equal(MenuModel.Screen.GameStarting, menu.screen);
		Run("frames 120", "key Escape");
		ToGameOver();
		Run("click LobbyButton");
		Assert.Equal(MenuModel.Screen.GameLobby, menu.screen);
		Run("frames 2", "click StartGameButton", "frames 120", "key Escape");
		ToGameOver();
		Run("click LeaveButton");
		Assert.Equal(MenuModel.Screen.LevelSelector, menu.screen);
	}

	[Fact]
	public void FuelRunsOutAndThrustNoLongerLifts() {
		// With the fuel setting at 1, 110 frames of thrust empty the tank, and the stats record at
		// least 100 units of fuel used.
		menu.gameSettings.fuel = 1;
		Play(false);
		PlayerController ship = Ship(0);
		Run("axis ThrustA 1", "frames 110");
		Assert.Equal(0, ship.GetFuelPercent());
		Assert.True(ship.GetPlayerInfo().stats.fuel >= 100);
		float climb = ship.GetComponent<Rigidbody2D>().velocity.y;
		Run("frames 10");
		// Once the fuel is gone, the vertical velocity must fall by more than 1.5 in 10 frames,
		// because thrust no longer lifts.
		Assert.True(ship.GetComponent<Rigidbody2D>().velocity.y < climb - 1.5f);
	}

	[Fact]
	public void PowerupTypesRefillShieldFuelAmmunitionOrGiveALife() {
		Play(false);
		PlayerController ship = Ship(0);
		// The damage lowers the shield, thrust burns fuel, and VerticalA 1 and -1 fire the primary
		// and secondary weapons, so all four percentages start below 1.
		ship.TakeDamage(1);
		Run("axis ThrustA 1", "frames 3", "axis VerticalA 1", "frames 3", "axis VerticalA -1", "frames 3", "axis VerticalA 0", "axis ThrustA 0");
		Func<float>[] percents = { ship.GetShieldPercent, ship.GetFuelPercent, ship.GetAmmoPrimaryPercent, ship.GetAmmoSecondaryPercent };
		// Powerup types 1 to 4 match the order of percents, and each one refills its value to
		// exactly 1; type 5 adds a life, which makes 6.
		for (int type = 1; type <= 4; type++) {
			Assert.True(percents[type - 1]() < 1);
			ship.GetPowerup(type);
			Assert.Equal(1, percents[type - 1]());
		}
		ship.GetPowerup(5);
		Assert.Equal(6, PlayerManager.instance.GetLifeCount(ship.GetPlayerInfo()));
	}

	[Fact]
	public void OnlyAllowedWeaponsAreChosenAndTheCycleWraps() {
		menu.gameSettings.allowedWeapons = GameSettingsModel.BOMB | 0x10;
		Play(false);
		PlayerController ship = Ship(0);
		Assert.Equal(GameConstants.WEAPON_BOMB, ship.GetWeaponChoice());
		// Cycling moves to the next allowed weapon; cycling again wraps back to the bomb, and
		// VerticalA -1 fires it once.
		Run("axis CycleA 1", "frames 3", "axis CycleA 0", "frames 1");
		Assert.Equal(GameConstants.WEAPON_CIRCLESHOT, ship.GetWeaponChoice());
		Run("axis CycleA 1", "frames 1", "axis CycleA 0", "frames 1", "axis VerticalA -1", "frames 1");
		Assert.Equal(GameConstants.WEAPON_BOMB, ship.GetWeaponChoice());
		Assert.Equal(1, ship.GetPlayerInfo().stats.ShotCount(ShotType.Bomb));
	}
}
