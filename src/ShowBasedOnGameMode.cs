/*
 * Shows exactly one of two objects for a game mode: race for Race, dogfight for every other mode.
 */
using UnityEngine;

public class ShowBasedOnGameMode : MonoBehaviour {

	public GameObject dogfight;
	public GameObject race;

	public void SetGameMode(GameMode gameMode)
	{
		if (gameMode == GameMode.Race)
		{
			race.SetActive(true);
			dogfight.SetActive(false);
		}
		else
		{
			race.SetActive(false);
			dogfight.SetActive(true);
		}
	}
}
