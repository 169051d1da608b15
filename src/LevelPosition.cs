using UnityEngine;

/// Keep note of in-game time for ship recording 
public class LevelPosition
{
    public float xpos;
    public float ypos;
    public float heading;
    public float time;

    public LevelPosition(float x, float y, float head, float t)
    {
        xpos = x;
        ypos = y;
        heading = head;
        time = t;
    }
}
