/*
 * Opens the game's homepage in the browser when this object is clicked.
 */
using UnityEngine;

public class CopyrightTextClick : MonoBehaviour {

	void OnMouseDown() {		
		Application.OpenURL ("http://game-homepage.example/");
	}
}
