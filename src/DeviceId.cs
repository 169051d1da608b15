/*
 * Supplies a stable per-install identifier, generated once as a random GUID and kept in
 * PlayerPrefs.
 */
using UnityEngine;
using System;

public class DeviceId {
    public static string Get() {
        string deviceId = PlayerPrefs.GetString(PlayerPrefsKeys.DeviceCookie);
        if (string.IsNullOrEmpty(deviceId)) {
            deviceId = Guid.NewGuid().ToString();
            PlayerPrefs.SetString(PlayerPrefsKeys.DeviceCookie, deviceId);
            // Writing to disk now means a crash cannot lose the ID and mint another next launch.
            PlayerPrefs.Save ();
        }
        return deviceId;
    }
}
