using System;
using System.Collections.Generic;
using System.IO;
using GameHost;
using UnityEngine;
using Xunit;

// The Game scene as the lobby starts it in the host: terrain, shots, targeting cannon, water and race gates.
public class GameSceneTests : GameTest {
	// Offline from the login screen to the lobby of Twin Caves (a dogfight) or Canyon Run (a race), then into
	// the Game scene until both local ships are out.
	static void Play(bool twinCaves) {
		ToLevelSelector();
		ToLobby(twinCaves);
		Run("click StartGameButton");
		// The scene changes only as frames run, so frames are stepped until Game is loaded.
		while (EngineHost.sceneName != "Game") {
			EngineHost.Frame();
		}
		EngineHost.Frames(30);
	}

	static T Find<T>() where T : Component {
		// Only these two types are supported: any T other than TargetingCannonBehaviour is looked
		// up on the object named "Water".
		return Program.Find(typeof(T) == typeof(TargetingCannonBehaviour) ? "TargetingCannon(Clone)" : "Water").GetComponent<T>();
	}

	// The ship of a team, held still at a world position
	static GameObject Ship(int team, float x, float y) {
		foreach (GameObject ship in GameObject.FindGameObjectsWithTag("GF2Player")) {
			if (ship.GetComponent<PlayerController>().GetPlayerInfo().team == team) {
				ship.transform.position = new Vector3(x, y, 0);
				// Only the velocity is zeroed; the ship stays at the position only as long as
				// nothing else moves it.
				ship.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				return ship;
			}
		}
		return null;
	}

	[Fact]
	public void TerrainComesFromTheLevelTexturesAndTheTargetingCannonClearsItsPlace() {
		Play(true);
		PixelLevel level = PixelLevel.instance;
		Assert.Equal(CollisionType.INDESTRUCTIBLE, level.CheckCollision(-165, 54, false));
		Assert.Equal(CollisionType.DESTRUCTIBLE, level.CheckCollision(-150, 54, false));
		// With true as the last argument, destructible ground reads as no collision.
		Assert.Equal(CollisionType.NO_COLLISION, level.CheckCollision(-150, 54, true));
		Assert.Equal(CollisionType.NO_COLLISION, level.CheckCollision(0, 0, false));
		Assert.Equal(CollisionType.LEVEL_LIMIT, level.CheckCollision(0, 505, false));
		// The cannon at level (160, 600), world (-8, -96), sits in a hole of 11 by 10 pixels each way
		Assert.Equal(CollisionType.NO_COLLISION, level.CheckCollision(-8, -96, false));
		Assert.Equal(CollisionType.NO_COLLISION, level.CheckCollision(5, -105, false));
		Assert.Equal(CollisionType.DESTRUCTIBLE, level.CheckCollision(-8, -108, false));
		Assert.Equal(CollisionType.DESTRUCTIBLE, level.CheckCollision(-20, -96, false));
	}

	[Fact]
	public void TheFixedCannonsShotsDigThroughDestructibleGroundButNotIndestructible() {
		Play(true);
		// The cannon at level (16, 450) fires right along world y 54 at the wall: destructible to x 159, then indestructible
		Assert.Equal(CollisionType.DESTRUCTIBLE, PixelLevel.instance.CheckCollision(158, 54, false));
		// Gives the fixed cannon's shots time to dig all the way to the indestructible wall.
		EngineHost.Frames(500);
		Assert.Equal(CollisionType.NO_COLLISION, PixelLevel.instance.CheckCollision(144, 54, false));
		Assert.Equal(CollisionType.NO_COLLISION, PixelLevel.instance.CheckCollision(158, 54, false));
		// Shots stop at indestructible ground without removing it.
		Assert.Equal(CollisionType.INDESTRUCTIBLE, PixelLevel.instance.CheckCollision(161, 54, false));
		// y 60 is 6 pixels off the line of fire, beyond the crater radius of 2 that a plain shot
		// digs.
		Assert.Equal(CollisionType.DESTRUCTIBLE, PixelLevel.instance.CheckCollision(150, 60, false));
	}

	[Fact]
	public void ShotsHurtTheShipTheyHitButNotTheirOwnerAndExplosionsPushIt() {
		Play(true);
		GameObject ship = Ship(0, 0, 100);
		PlayerController player = ship.GetComponent<PlayerController>();
		// The ship is passed as the owner, so a shot at its own centre leaves the shield at 1.
		ShotManager.instance.ShootFrom(ShotType.Shot, ship.transform.position, 0, 0, Vector2.zero, ship);
		EngineHost.Frame();
		Assert.Equal(1, player.GetShieldPercent());
		// Fired 20 above the ship and moving down toward it; plain shots take a tenth of the
		// shield.
		ShotManager.instance.ShootFrom(ShotType.Shot, ship.transform.position + new Vector3(0, 20, 0), 0, -200, Vector2.zero);
		EngineHost.Frames(10);
		Assert.Equal(0.9f, player.GetShieldPercent(), 3);
		// A mine 4 to the right is within the hit radius of 6. It takes half the shield and pushes
		// the ship left.
		ShotManager.instance.ShootFrom(ShotType.Mine, ship.transform.position + new Vector3(4, 0, 0), 0, 0, Vector2.zero);
		EngineHost.Frame();
		Assert.Equal(0.4f, player.GetShieldPercent(), 3);
		Assert.True(ship.GetComponent<Rigidbody2D>().velocity.x < -10);
	}

	[Fact]
	public void TheTargetingCannonAimsAtTheNearestShipItMayTargetInSight() {
		Play(true);
		TargetingCannonBehaviour cannon = Find<TargetingCannonBehaviour>();
		// From the cannon at world (-8, -96): white up to the right at -46 degrees, blue further up to the left at 26 degrees
		Ship(0, 30, -60);
		Ship(1, -40, -30);
		EngineHost.Frame();
		Assert.Equal(14, cannon.GetSpriteAnimationNumber());
		// Switching the target to the blue ship changes the frame the cannon shows.
		cannon.playerNumberToTarget = 2;
		EngineHost.Frame();
		Assert.Equal(1, cannon.GetSpriteAnimationNumber());
		// White below the block the cannon sits in is out of sight
		cannon.playerNumberToTarget = 1;
		// With the target back on white, the block between the cannon and the ship keeps it out of
		// sight.
		Ship(0, -8, -180);
		EngineHost.Frame();
		Assert.Equal(1, cannon.GetSpriteAnimationNumber());
	}

	[Fact]
	public void TheWaterRisesFromItsStartToItsEndLevel() {
		Play(true);
		// Twin Caves: from level y 1000 to 920 (world -496 to -416) at 0.5 a second
		Assert.False(WaterLevelBehaviour.IsPointUnderwater(new Vector3(0, -495, 0)));
		EngineHost.Frames(1000);
		Assert.True(WaterLevelBehaviour.IsPointUnderwater(new Vector3(0, -487, 0)));
		Assert.False(WaterLevelBehaviour.IsPointUnderwater(new Vector3(0, -485, 0)));
		// Faster, it stops at its end level
		Find<WaterLevelBehaviour>().waterLevelSpeed = 10;
		EngineHost.Frame();
		Assert.True(WaterLevelBehaviour.IsPointUnderwater(new Vector3(0, -417, 0)));
		Assert.False(WaterLevelBehaviour.IsPointUnderwater(new Vector3(0, -415, 0)));
		// The transform is the water surface less half the default level height: -416 - YSIZE / 2.
		Assert.Equal(-416 - GameConstants.GF2_LEVEL_DEFAULT_YSIZE / 2, Find<WaterLevelBehaviour>().transform.position.y);
	}

	[Fact]
	public void RaceGatesArePairedByNumber() {
		Play(false);
		// Canyon Run: gates 1 to 4, each from two entries of its number
		List<RaceGateBehaviour> gates = new List<RaceGateBehaviour>();
		foreach (GameObject root in EngineHost.Roots()) {
			if (root.GetComponent<RaceGateBehaviour>() != null) {
				gates.Add(root.GetComponent<RaceGateBehaviour>());
			}
		}
		// The gates are root objects and come out in number order.
		Assert.Equal(new[] { 1, 2, 3, 4 }, gates.ConvertAll(gate => gate.raceGateNumber));
		Assert.Equal(4, PixelLevel.instance.raceGateCount);
		// Gate 1 between level (16, 600) and (127, 600)
		Assert.Equal(new Vector3(-96.5f, -96, 0), gates[0].transform.position);
		// The gate is as wide as its two ends are apart: 127 - 16 = 111.
		Assert.Equal(111, gates[0].transform.localScale.x);
	}

	[Fact]
	public void TouchControlsShowOnlyWithTouchAndTheRotationOnesHideWhileTheGyroSteers() {
		Play(true);
		Assert.False(TouchControls.thrust.gameObject.activeSelf);
		// Only on a touch platform do the touch controls show.
		Application.platformOverride = RuntimePlatform.Android;
		Run("click MenuButton", "click GyroButton");
		Assert.True(TouchControls.thrust.gameObject.activeSelf);
		bool gyro = GyroControls.IsEnabled();
		// The rotation buttons show only while the gyro does not steer, whatever the first click
		// left it at.
		Assert.Equal(!gyro, TouchControls.rotateLeft.gameObject.activeSelf);
		Run("click GyroButton");
		// A second click flips the gyro, so rotateRight now shows exactly when the gyro was on
		// before.
		Assert.Equal(gyro, TouchControls.rotateRight.gameObject.activeSelf);
	}
}
