using UnityEngine;

/// <summary>
/// The on-screen controls of the game, set by the Game scene: shown only with touch controls, and the rotation
/// ones only while the gyro does not steer. A control is pressed while its Touchable is touched.
/// </summary>
public static class TouchControls
{
    public static Touchable rotateLeft;
    public static Touchable rotateRight;
    public static Touchable thrust;
    public static Touchable fire;
    public static Touchable fireSecondary;
    public static Touchable weaponCycle;

    public static void UpdateControlsLayout()
    {
        bool touch = PlatformUtil.HasTouchControls();
        rotateLeft.gameObject.SetActive(touch && !GyroControls.IsEnabled());
        rotateRight.gameObject.SetActive(touch && !GyroControls.IsEnabled());
        thrust.gameObject.SetActive(touch);
        fire.gameObject.SetActive(touch);
        fireSecondary.gameObject.SetActive(touch);
        weaponCycle.gameObject.SetActive(touch);
    }
}
