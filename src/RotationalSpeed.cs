/*
 * Keeps the player's rotational speed setting in a static cache backed by PlayerPrefs and links it
 * to a UI slider on the same object. The slider reads the value in Start and writes it back on
 * every change.
 */
using UnityEngine;

public class RotationalSpeed : MonoBehaviour
{
    private static bool initialized = false;
    private static float rotationalSpeed;

    //
    // Publically available settings for rotational speed
    //
    public static float GetRotationalSpeed()
    {
        // The first call loads the saved value, or 12000 if none is stored.
        if (!initialized)
        {
            rotationalSpeed = PlayerPrefs.GetFloat(PlayerPrefsKeys.RotationalSpeed, 12000.0f);
            initialized = true;
        }
        return rotationalSpeed;
    }

    public void Start()
    {
        UnityEngine.UI.Slider thisSlider = GetComponent<UnityEngine.UI.Slider>();
        thisSlider.value = GetRotationalSpeed();
    }

    public void OnValueChanged()
    {
        UnityEngine.UI.Slider thisSlider = GetComponent<UnityEngine.UI.Slider>();
        rotationalSpeed = thisSlider.value;
        PlayerPrefs.SetFloat(PlayerPrefsKeys.RotationalSpeed, rotationalSpeed);
    }
}
