using UnityEngine;

/// <summary>
/// The level's terrain: one cell per pixel of the loaded level's destructible and indestructible textures
/// (a pixel that is not transparent is ground). Level pixels count from the top left corner; world
/// positions are those of LevelManager.ConvertGF2PositionToGF20World.
/// </summary>
public class PixelLevel : MonoBehaviour
{
    public static PixelLevel instance;

    // Gates in a lap, set by LevelManager
    public int raceGateCount;

    private int width;
    private int height;
    private CollisionType[] cells;

    void Awake()
    {
        instance = this;

        LevelAssetModel level = GlobalModel.getInstance().currentGame.loadedLevel;
        width = level.levelWidth;
        height = level.levelHeight;
        cells = new CollisionType[width * height];
        AddGround(level.destructibleTexture, CollisionType.DESTRUCTIBLE);
        AddGround(level.indestructibleTexture, CollisionType.INDESTRUCTIBLE);
    }

    void AddGround(Texture2D texture, CollisionType type)
    {
        // Texture rows count from the bottom
        Color[] pixels = texture.GetPixels();
        for (int row = 0; row < texture.height; row++)
        {
            for (int x = 0; x < texture.width; x++)
            {
                if (pixels[row * texture.width + x].a > 0)
                {
                    cells[(height - 1 - row) * width + x] = type;
                }
            }
        }
    }

    /// <summary>
    /// What is at a world position; outside the level is the level limit. With onlyIndestructible,
    /// destructible ground counts as no collision.
    /// </summary>
    public CollisionType CheckCollision(float x, float y, bool onlyIndestructible)
    {
        int px = LevelX(x);
        int py = LevelY(y);
        if (px < 0 || py < 0 || px >= width || py >= height)
        {
            return CollisionType.LEVEL_LIMIT;
        }
        CollisionType type = cells[py * width + px];
        if (onlyIndestructible && type == CollisionType.DESTRUCTIBLE)
        {
            return CollisionType.NO_COLLISION;
        }
        return type;
    }

    /// <summary>
    /// Clears all ground, indestructible too, within xRadius and yRadius pixels of level pixel (x, y)
    /// </summary>
    public void RemoveAllInArea(int x, int y, int xRadius, int yRadius)
    {
        RemoveInArea(x, y, xRadius, yRadius, true);
    }

    /// <summary>
    /// Removes the destructible ground within radius pixels of a world position; returns how many pixels went
    /// </summary>
    public int RemoveDestructibleAround(Vector2 worldPosition, int radius)
    {
        return RemoveInArea(LevelX(worldPosition.x), LevelY(worldPosition.y), radius, radius, false);
    }

    // World position to level pixel
    int LevelX(float x)
    {
        return Mathf.FloorToInt(x) + width / 2;
    }

    int LevelY(float y)
    {
        return Mathf.FloorToInt(height / 2 - y);
    }

    int RemoveInArea(int x, int y, int xRadius, int yRadius, bool all)
    {
        int removed = 0;
        for (int py = Mathf.Max(0, y - yRadius); py <= Mathf.Min(height - 1, y + yRadius); py++)
        {
            for (int px = Mathf.Max(0, x - xRadius); px <= Mathf.Min(width - 1, x + xRadius); px++)
            {
                int i = py * width + px;
                if (cells[i] == CollisionType.DESTRUCTIBLE || (all && cells[i] != CollisionType.NO_COLLISION))
                {
                    cells[i] = CollisionType.NO_COLLISION;
                    removed++;
                }
            }
        }
        return removed;
    }
}
