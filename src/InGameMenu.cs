/*
 * Backs the in-game menu's buttons: showing and hiding the menu itself, leaving the game, and
 * flipping the music and gyro settings. Each flip is followed by a refresh of the matching button
 * label. Start sets the labels from the current settings so they are right when the menu first
 * appears.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenu : MonoBehaviour {

    public Text toggleMusicText;
    public Text toggleGyroText;

    public Image toggleMenuButton;
    public Color toggleMenuButtonInBackground;
    public Color toggleMenuButtonInForeground;

    public GameObject rotationSpeedSlider;

    public void ToggleMenu()
    {
        Debug.Log("Toggle menu! + active=" + gameObject.activeSelf);
        // This hides the menu's own object, so reopening relies on the separately referenced
        // toggle button. The button's tint marks whether the menu is open.
        if (gameObject.activeSelf)
        {
            gameObject.SetActive(false);
            toggleMenuButton.color = toggleMenuButtonInBackground;
        } else
        {
            gameObject.SetActive(true);
            toggleMenuButton.color = toggleMenuButtonInForeground;
        }
    }

    public void EndGame()
    {
        PlayerManager.instance.EscapeGame();
    }

    public void ToggleMusic()
    {
        Music music = Music.GetInstance();
        if (music.IsMusicEnabled())
        {
            Debug.Log("Turning off music");
            music.SetMusicEnabled(false);
            music.StopMusic();
        } else
        {
            Debug.Log("Turning on music!");
            music.SetMusicEnabled(true);
            music.ResumeMusic();
        }
        UpdateMusicText();
    }

    public void ToggleGyro()
    {
        GyroControls.SetEnabled(!GyroControls.IsEnabled());
        Debug.Log("GyroControls.IsEnabled ()=" + GyroControls.IsEnabled());
        UpdateGyroText();
        // The touch layout is refreshed after the gyro state changes, so it sees the new setting.
        TouchControls.UpdateControlsLayout();
    }

    void UpdateMusicText()
    {
        if (Music.GetInstance().IsMusicEnabled())
        {
            toggleMusicText.text = "Turn music off";
        } else
        {
            toggleMusicText.text = "Turn music on";
        }
    }

    void UpdateGyroText()
    {
        if (GyroControls.IsEnabled())
        {
            toggleGyroText.text = "Turn Gyro Off";
            // The rotation speed slider is only offered while gyro steering is off.
            rotationSpeedSlider.SetActive(false);
        }
        else
        {
            toggleGyroText.text = "Turn Gyro On";
            rotationSpeedSlider.SetActive(true);
        }
    }

    // Use this for initialization
    public void Start()
    {
        UpdateMusicText();
        UpdateGyroText();
    }
}
