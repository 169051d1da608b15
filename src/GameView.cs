/*
 * Checks on each GUI pass whether the menu screen is Game.
 */
using UnityEngine;

public class GameView : MonoBehaviour {
	
	public GameView() {
		
	}
	
	void OnGUI() {
		
		if (GlobalModel.getInstance().menuModel.screen == MenuModel.Screen.Game) {
		}

	}

}
