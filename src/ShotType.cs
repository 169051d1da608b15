/// <summary>
/// Kinds of projectile ShotManager fires, such as the targeting cannon's shot.
/// </summary>
public enum ShotType {
    Shot, // Primary weapon
    Bomb,
    Missile,
    Mine,
    FixedCannonShot,
    TargetingCannonShot,
    CircleShot,
    Laser
}
