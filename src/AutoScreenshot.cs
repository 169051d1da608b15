/*
 * Saves a PNG screenshot roughly every screenshotIntervalSeconds, checked on each physics step;
 * each filename joins a timestamp from AnalyticsReporter.CurrentUnixTime with a rising counter.
 */
using UnityEngine;

public class AutoScreenshot : MonoBehaviour
{
    public float screenshotIntervalSeconds = 1.0f;
    private float nextScreenshotAtTime;
    private int screenshotNumber = 1;
    
    void Start ()
    {
        nextScreenshotAtTime = Time.time + screenshotIntervalSeconds;
    }
	
    void FixedUpdate ()
    {
        if (Time.time > nextScreenshotAtTime)
        {
            ScreenCapture.CaptureScreenshot("GF20-screenshot-"
                + AnalyticsReporter.CurrentUnixTime() + "-"
                + screenshotNumber++ + ".png");
            // Counting from now rather than the old target lets late steps push later shots back.
            nextScreenshotAtTime = Time.time + screenshotIntervalSeconds;
        }
    }
}
