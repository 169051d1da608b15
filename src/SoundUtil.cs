using UnityEngine;

public static class SoundUtil
{
    //
    // Plays a clip once at a position, from an object of its own, which stays until the scene ends.
    //
    public static void PlayClipAt(AudioClip clip, Vector3 position, float volume)
    {
        GameObject soundObject = new GameObject("Sound");
        soundObject.transform.position = position;
        AudioSource audioSource = soundObject.AddComponent<AudioSource>();
        audioSource.clip = clip;
        audioSource.volume = volume;
        audioSource.Play();
    }
}
