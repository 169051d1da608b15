using UnityEngine;

/// <summary>
/// The in-game music, kept across scenes. Whether it is enabled is kept in PlayerPrefs.
/// </summary>
public class Music : MonoBehaviour {
    private static Music instance;

    private AudioSource audioSource;

    public static Music GetInstance() {
        return instance;
    }

    void Awake() {
        instance = this;
        audioSource = GetComponent<AudioSource>();
        DontDestroyOnLoad(gameObject);
    }

    void Start() {
        ResumeMusic();
    }

    public bool IsMusicEnabled() {
        return PlayerPrefs.GetString(PlayerPrefsKeys.EnableInGameMusic, "true") != "false";
    }

    public void SetMusicEnabled(bool enabled) {
        PlayerPrefs.SetString(PlayerPrefsKeys.EnableInGameMusic, enabled ? "true" : "false");
        PlayerPrefs.Save();
    }

    public void StopMusic() {
        audioSource.enabled = false; // A disabled AudioSource is silent
    }

    public void ResumeMusic() {
        if (IsMusicEnabled()) {
            audioSource.enabled = true;
            audioSource.Play();
        }
    }
}
