using UnityEngine;

/// <summary>
/// The water quad: its top is the water level, which rises (or sinks) from waterLevelStart towards waterLevelEnd
/// at waterLevelSpeed world units a second from the start of the level.
/// </summary>
public class WaterLevelBehaviour : MonoBehaviour
{
    public float waterLevelStart;
    public float waterLevelEnd;
    public float waterLevelSpeed;

    private static WaterLevelBehaviour instance;
    private float waterLevel;
    private bool reachedEnd;
    private float startTime;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        startTime = Time.time;
        Debug.Log("Water level from " + waterLevelStart + " to " + waterLevelEnd + " at " + waterLevelSpeed);
    }

    void FixedUpdate()
    {
        float moved = waterLevelSpeed * (Time.time - startTime);
        if (waterLevelEnd > waterLevelStart)
        {
            waterLevel = Mathf.Min(waterLevelStart + moved, waterLevelEnd);
        }
        else
        {
            waterLevel = Mathf.Max(waterLevelStart - moved, waterLevelEnd);
        }
        transform.position = new Vector3(transform.position.x, waterLevel - transform.localScale.y / 2, transform.position.z);
        if (!reachedEnd && waterLevel == waterLevelEnd)
        {
            reachedEnd = true;
            Debug.Log("Water level reached " + waterLevelEnd + " at time " + Time.time);
        }
    }

    public static bool IsPointUnderwater(Vector3 worldPosition)
    {
        return instance != null && worldPosition.y < instance.waterLevel;
    }
}
