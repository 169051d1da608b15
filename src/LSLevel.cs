/*
 * Shows one level's thumbnail and scales it by its distance from the world origin. SetLevel stores
 * the level and sets the texture, and FixedUpdate resizes the object each step.
 */
using UnityEngine;

public class LSLevel : MonoBehaviour {
    public GameObject gameObjectQuad; // Thumbnail

    private Level level;

    /// <summary>
    /// Set level.
    /// </summary>
    public void SetLevel(Level level) {
        this.level = level;
        // A local thumbnail is tried first; only when none is found is the image fetched from
        // thumbnailUrl by a coroutine, whose callback sets the texture later.
        Texture2D texture = ResourceLoaderUtils.LoadTextureFromLocalResourcesThumbnails(level.worldType.code, level.name);
        if (texture == null) {
            StartCoroutine(ResourceLoaderUtils.LoadTextureCoroutine(level.thumbnailUrl, delegate (Texture2D texture2) {
                gameObjectQuad.GetComponent<Renderer>().material.mainTexture = texture2;
            }));
        } else {
            gameObjectQuad.GetComponent<Renderer>().material.mainTexture = texture;
        }
    }

    /// <summary>
    /// Gets the level.
    /// </summary>
    public Level GetLevel() {
        return level;
    }

    /// <summary>
    /// Called once per frame for visual manipulation
    /// </summary>
    void FixedUpdate() {
        const float THRESHOLD_PIXELS_FROM_CENTER = 2500f;
        const float MIN_SCALE = .6f;
        const float MAX_SCALE = 1.25f;
        float distanceFromCenter = transform.position.magnitude;
        // Lerp clamps its fraction to 0..1: at distance 0 the scale is 1.25, at 1250 it is 0.925,
        // and from 2500 on it stays 0.6.
        float scale = Mathf.Lerp(MAX_SCALE, MIN_SCALE, distanceFromCenter / THRESHOLD_PIXELS_FROM_CENTER);
        gameObject.transform.localScale = new Vector3(scale, scale, 1);
    }
}
