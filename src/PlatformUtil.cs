/*
 * Classifies the running platform from Application.platform. Touch controls follow IsMobile, so
 * only Android and iPhone get them; tvOS, the Linux editor and any other platform count as neither
 * desktop nor mobile.
 */
using UnityEngine;

public static class PlatformUtil {
    public static bool IsDesktop() {
        RuntimePlatform platform = Application.platform;
        return platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.LinuxPlayer
            || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor;
    }

    public static bool IsMobile() {
        return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
    }

    public static bool IsTVOS() {
        return Application.platform == RuntimePlatform.tvOS;
    }

    public static bool HasTouchControls() {
        return IsMobile();
    }
}
