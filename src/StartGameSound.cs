using UnityEngine;

/// <summary>
/// The sound of the game starting (its AudioSource's clip, played at the start) and of the game ending
/// </summary>
public class StartGameSound : MonoBehaviour
{
    public AudioClip endClip;

    private static StartGameSound instance;

    public static StartGameSound GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        GetComponent<AudioSource>().Play();
    }

    public void PlayEndClip()
    {
        AudioSource audioSource = GetComponent<AudioSource>();
        audioSource.clip = endClip;
        audioSource.Play();
    }
}
