/*
 * Names the PlayerPrefs keys the game uses, and stores booleans in PlayerPrefs as the ints 1 and
 * 0.
 */
using UnityEngine;

public static class PlayerPrefsKeys {
    public const string AllowOfflineStats = "AllowOfflineStats";
    public const string DeviceCookie = "DeviceCookie";
    public const string EnableInGameMusic = "EnableInGameMusic";
    public const string EnableRacePathDisplay = "EnableRacePathDisplay";
    public const string GyroControls = "GyroControls";
    public const string InstallationReported = "InstallationReported";
    public const string LastProgramExit = "LastProgramExit";
    public const string LastProgramExitReported = "LastProgramExitReported";
    public const string LocalRaceRecords = "LocalRaceRecords";
    public const string ProgramLaunchCounter = "ProgramLaunchCounter";
    public const string RememberMeToken = "RememberMeToken";
    public const string RotationalSpeed = "RotationalSpeed";
    public const string UserLastEmailUsed = "UserLastEmailUsed";

    public static bool GetBool(string key, bool defaultValue) {
        // The default becomes 1 or 0, so a missing key gives it back; any stored int other than 1
        // reads as false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetBool(string key, bool value) {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
        // Saves at once, so the value is written without waiting for the application to quit.
        PlayerPrefs.Save();
    }
}
