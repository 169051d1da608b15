/*
 * Builds the white and blue ship prefabs and stores them on the LevelManager for team 0 and team
 * 1. Both come from the same PlayerPrefab recipe and differ only in name.
 */
using UnityEngine;

namespace GameHost {

// The white and blue player ships that LevelManager spawns.
public static partial class SceneBuilders {

	static partial void BuildPlayerPrefabs(LevelManager levelManager) {
		levelManager.playerPrefabTeam0White = PlayerPrefab("PlayerWhite");
		levelManager.playerPrefabTeam1Blue = PlayerPrefab("PlayerBlue");
	}

	static GameObject PlayerPrefab(string name) {
		GameObject ship = EngineHost.Prefab(name);
		ship.tag = GameConstants.TAG_PLAYER;
		ship.AddComponent<Rigidbody2D>();
		// The collider radius is 4. The landing sensors below sit at x of -3 and 3 and y of -4.5,
		// which is half a unit below the collider's bottom edge.
		ship.AddComponent<CircleCollider2D>().radius = 4;
		ship.AddComponent<PlayerController>();

		PlayerLandingBehaviour landing = ship.AddComponent<PlayerLandingBehaviour>();
		landing.leftLandingSensor = Node("LeftLandingSensor", ship);
		landing.leftLandingSensor.transform.localPosition = new Vector3(-3, -4.5f, 0);
		landing.rightLandingSensor = Node("RightLandingSensor", ship);
		landing.rightLandingSensor.transform.localPosition = new Vector3(3, -4.5f, 0);

		// Each decoration child gets a Renderer or a TextMesh to match the PlayerDecoration field
		// it fills.
		PlayerDecoration decoration = Node("Decoration", ship).AddComponent<PlayerDecoration>();
		decoration.grayBar = Node("GrayBar", decoration.gameObject);
		decoration.grayBar.AddComponent<Renderer>();
		decoration.bar = Node("ShieldBar", decoration.gameObject);
		decoration.bar.AddComponent<Renderer>();
		decoration.raceTimeText = Node("RaceTime", decoration.gameObject);
		decoration.raceTimeText.AddComponent<TextMesh>();
		decoration.racePortIndicator = Node("NextRaceGate", decoration.gameObject);
		decoration.racePortIndicator.AddComponent<TextMesh>();
		decoration.racePortCircle = Node("NextRaceGateCircle", decoration.gameObject);
		decoration.racePortCircle.AddComponent<Renderer>();
		decoration.playerNameText = Node("PlayerName", decoration.gameObject);
		decoration.playerNameText.AddComponent<TextMesh>();

		ship.AddComponent<NetworkView>();
		ship.AddComponent<NetworkSynch2DBehaviour>();
		return ship;
	}
}

}
