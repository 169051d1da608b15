/// <summary>
/// What PixelLevel.CheckCollision finds at a point
/// </summary>
public enum CollisionType
{
    NO_COLLISION = 0,
    DESTRUCTIBLE,
    INDESTRUCTIBLE,
    LEVEL_LIMIT
}
