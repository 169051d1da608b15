using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoScreen : MonoBehaviour {

    public void LoadMainMenu() {
        // Scenes are loaded by name, so "Menu" and "Credits" must be included in the build.
        SceneManager.LoadSceneAsync("Menu");
    }

    /// <summary>
    /// Loads the credits screen directly.
    /// </summary>
    public void LoadCredits() {
        SceneManager.LoadSceneAsync("Credits");
    }

    /// <summary>
    /// Called once per frame in this screen
    /// </summary>
    void LateUpdate() {
        // ImmediatePlay skips this screen and goes straight to the menu.
        if (Input.GetButtonDown("ImmediatePlay")) {
            LoadMainMenu();
        }
    }

    /// <summary>
    /// Quits the application when Escape is released.
    /// </summary>
    void Update() {
        if (Input.GetKeyUp(KeyCode.Escape)) {
            // Application.Quit has no effect in the editor.
            Application.Quit();
        }
    }
}
