/*
 * Switches gyro steering on or off, locks the screen to portrait while it is on, and saves the
 * choice. IsEnabled lazily loads the saved choice, defaulting to on for tvOS, and reapplies it.
 */
using UnityEngine;

public class GyroControls
{
    private static bool enabled = false;
    private static bool initialized = false;

    public static void SetEnabled(bool enabled)
    {
        // If the device reports no gyro, a request to enable falls through to the else branch and
        // saves false.
        if (enabled && Input.gyro != null)
        {
            if (!Input.gyro.enabled)
            {
                Input.gyro.enabled = true;
            }
            GyroControls.enabled = true;
            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortrait = false;
            Screen.autorotateToPortraitUpsideDown = false;
            Screen.orientation = ScreenOrientation.Portrait;

            PlayerPrefsKeys.SetBool(PlayerPrefsKeys.GyroControls, true);

        } else {

            GyroControls.enabled = false;
            Screen.autorotateToLandscapeLeft = true;
            Screen.autorotateToLandscapeRight = true;
            Screen.autorotateToPortrait = true;
            Screen.autorotateToPortraitUpsideDown = true;
            Screen.orientation = ScreenOrientation.AutoRotation;

            PlayerPrefsKeys.SetBool(PlayerPrefsKeys.GyroControls, false);
        }
    }

    public static bool IsEnabled()
    {
        if (!initialized)
        {
            enabled = PlayerPrefsKeys.GetBool(PlayerPrefsKeys.GyroControls, PlatformUtil.IsTVOS());
            initialized = true;

            // Reapplying on first read turns the gyro on and restores the portrait lock that a
            // saved "on" implies.
            if (enabled)
            {
                SetEnabled(true);
            }
        }
        return enabled;
    }
}
