/*
 * Draws a stored race path as a ghost trail and reveals it at the pace of the recorded run. Start
 * decodes the path and resamples it at 2000 evenly spaced times by linear interpolation into the
 * LineRenderer. It then fills two parallel lists that map each sample's fraction of race time to
 * its fraction of total trail length. Update turns time elapsed since Start into a time fraction,
 * looks up the matching length fraction, and SetEndOfGradient shows the line only up to that
 * point. If the mode is not Race, visualisation is off or no path is stored, partInToTrack stays
 * null and Update does nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrepareRaceTrail : MonoBehaviour 
{
    /// <summary>
    /// Decoded trail points, each with time, xpos and ypos.
    /// </summary>
    private List<LevelPosition> recordedTrail;

    private int lastPosInTrail = 0;
    private float totalTimeOfRecordedRace;
    private float timeOfRaceStart;

    /// <summary>
    /// The sample count is also the divisor for the time fractions built at the end of Start.
    /// </summary>
    private const int NR_OF_POSITIONS_PER_LINE_SEGMENT = 2000;
    private float totalDistance;
    /// <summary>
    /// Same index as lengthOfTrack: entry i holds i/2000 of race time, and lengthOfTrack holds the
    /// share of trail length reached at that sample.
    /// </summary>
    private List<float> partInToTrack;
    private List<float> lengthOfTrack;

    // Use this for initialization
    void Start () 
    {

        if (GlobalModel.getInstance().currentGame.gameSettings.gameMode == GameMode.Race &&
            RaceRecords.IsRacePathVisualisationEnabled())
        {
            RacePath racePath = RaceRecords.GetRacePath(GlobalModel.getInstance().currentGame.loadedLevel.info.levelId);
            if (racePath != null)
            {
                recordedTrail = AnalyticsReporter.decodePlayerPath(racePath.path);
                partInToTrack = new List<float>();
                lengthOfTrack = new List<float>();
                // With an empty trail both lists stay empty, and Update then sets the reveal to 1
                // on a line that was never filled.
                if (recordedTrail.Count > 0)
                {
                    // The last point's time is taken as the whole race duration, so points are
                    // treated as being in ascending time order.
                    totalTimeOfRecordedRace = recordedTrail[recordedTrail.Count - 1].time;

                    LineRenderer lineRenderer = gameObject.GetComponent<LineRenderer>();
                    lineRenderer.positionCount = NR_OF_POSITIONS_PER_LINE_SEGMENT;

                    int lastTrailIndex = 0;
                    for (int iPos = 0; iPos < lineRenderer.positionCount; iPos++)
                    {
                        //
                        // Use playerpath as base, sometimes showing the exact position on the path the player was located,
                        // but rather than doing a projection onto tiny lines, we are doing a bit of computation on the client side.
                        //
                        float fractionInTime = totalTimeOfRecordedRace * (iPos * 1f / lineRenderer.positionCount);
                        // lastTrailIndex carries over between samples because sample times only
                        // increase, so the whole resampling is a single pass; it stops at the last
                        // index and never runs past the end.
                        for (; lastTrailIndex < (recordedTrail.Count - 1) && 
                            recordedTrail[lastTrailIndex].time < fractionInTime; lastTrailIndex++)
                        {
                            // empty statement, advance to the first trail point at or after this time
                        }
                        // At index 0 both ends are the first point, so the lerp returns that
                        // point.
                        int prevIndex = (lastTrailIndex == 0) ? 0 : lastTrailIndex - 1;

                        float timeDiffBetween = recordedTrail[lastTrailIndex].time - recordedTrail[prevIndex].time;
                        float fractionOfTimeDiffBetween = 0.0f;
                        // A zero time gap, such as duplicate timestamps, keeps the fraction at 0
                        // and avoids dividing by zero.
                        if (timeDiffBetween > 0)
                        {
                            // With points at 9.8 s and 10.2 s and a sample at 10 s, the fraction
                            // is 0.5, halfway between them.
                            fractionOfTimeDiffBetween = (fractionInTime - recordedTrail[prevIndex].time) / timeDiffBetween;
                        }
                        // Every sample is placed at z 10.
                        lineRenderer.SetPosition(
                            iPos,
                            new Vector3(
                                Mathf.Lerp(recordedTrail[prevIndex].xpos, recordedTrail[lastTrailIndex].xpos, fractionOfTimeDiffBetween),
                                Mathf.Lerp(recordedTrail[prevIndex].ypos, recordedTrail[lastTrailIndex].ypos, fractionOfTimeDiffBetween),
                                10));
                        // This runs on every sample; the net effect is an empty reveal and a race
                        // clock that starts when Start runs.
                        SetEndOfGradient(0.0f);
                        timeOfRaceStart = Time.time;
                    }

                    // Logic needed to manage the part in * time = part in * distance
                    totalDistance = 0.0f;
                    // Total length of the resampled polyline, used to turn accumulated length into
                    // a 0..1 share.
                    for (int iPos = 1; iPos < lineRenderer.positionCount; iPos++)
                    {
                        float distance = (lineRenderer.GetPosition(iPos) - lineRenderer.GetPosition(iPos - 1)).magnitude;
                        totalDistance += distance;
                    }
                    float accDistance = 0.0f;
                    for (int iPos = 0; iPos < lineRenderer.positionCount; iPos++)
                    {
                        if (iPos > 0)
                        {
                            float distance = (lineRenderer.GetPosition(iPos) - lineRenderer.GetPosition(iPos - 1)).magnitude;
                            accDistance += distance;
                        }
                        // Matches the time fraction used during resampling, iPos divided by the
                        // sample count.
                        float partInTotalTimeOfRace = (float)iPos / NR_OF_POSITIONS_PER_LINE_SEGMENT;
                        partInToTrack.Add(partInTotalTimeOfRace);
                        lengthOfTrack.Add(accDistance / totalDistance);
                    }
                }
            }
        }
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (GlobalModel.getInstance().currentGame.gameSettings.gameMode == GameMode.Race &&
            partInToTrack != null &&
            RaceRecords.IsRacePathVisualisationEnabled()
            )
        {
            // For example, 20 s elapsed of a 40 s recorded race gives factorDone 0.5.
            float totalTimeSinceStart = Time.time - timeOfRaceStart;
            float factorDone = totalTimeSinceStart / totalTimeOfRecordedRace;

            // Could be done in a recursive fashion, but here just iterating to show where we are
            int lowerIndex = 0;
            // Linear scan to the first sample whose time fraction is not below factorDone.
            for (; lowerIndex < partInToTrack.Count && partInToTrack[lowerIndex] < factorDone; lowerIndex++)
                ;

            // As fraction of distance
            float distanceDone = 0;
            // The last sample's time fraction is 1999/2000, so any factorDone above 0.9995 reveals
            // the whole trail.
            if (lowerIndex >= partInToTrack.Count)
            {
                distanceDone = 1.0f;
            }
            else if (lowerIndex > 0)
            {
                float fractionInAlreadyDone = 0;
                float prevTime = partInToTrack[lowerIndex - 1];
                float thisTime = partInToTrack[lowerIndex];
                float diffTime = thisTime - prevTime;
                if (diffTime > 0)
                {
                    // With neighbours at 0.25 and 0.2505 and factorDone 0.25025, this gives 0.5,
                    // halfway between their length shares.
                    fractionInAlreadyDone = (factorDone - prevTime) / diffTime;
                }
                distanceDone = Mathf.Lerp(lengthOfTrack[lowerIndex - 1], lengthOfTrack[lowerIndex], fractionInAlreadyDone);
            }

            SetEndOfGradient(distanceDone);
        }
    }

    /// <summary>
    /// fraction is a share of the line's length. Up to it the line is white, with alpha rising from
    /// 0.2 to 1; just past it the line turns black and fully transparent.
    /// </summary>
    public void SetEndOfGradient(float fraction)
    {

        Gradient gradient = new Gradient();

        GradientColorKey[] colorKey = new GradientColorKey[4];
        colorKey[0].color = Color.white;
        colorKey[0].time = 0.0F;
        colorKey[1].color = Color.white;
        // Clamping keeps keys inside 0..1; at fraction 1 the two middle keys both sit at 1 and the
        // whole line shows.
        colorKey[1].time = Mathf.Clamp01(fraction);
        colorKey[2].color = Color.black;
        colorKey[2].time = Mathf.Clamp01(fraction + 0.0001f);
        colorKey[3].color = Color.black;
        colorKey[3].time = 1.0F;

        GradientAlphaKey[] alphaKey = new GradientAlphaKey[4];
        alphaKey[0].alpha = 0.2f;
        alphaKey[0].time = 0.0F;
        alphaKey[1].alpha = 1.0F;
        alphaKey[1].time = Mathf.Clamp01(fraction);
        alphaKey[2].alpha = 0.0f;
        alphaKey[2].time = Mathf.Clamp01(fraction + 0.0001f);
        alphaKey[3].alpha = 0.0f;
        alphaKey[3].time = 1.0F;

        LineRenderer lineRendererOfTrail = gameObject.GetComponent<LineRenderer>();
        gradient.SetKeys(colorKey, alphaKey);
        lineRendererOfTrail.colorGradient = gradient;
    }
}
