/*
 * Draws a shield bar for a player and, for the local player in race mode, a list of lap times and
 * the next gate number; otherwise it may show the player's nickname. Start finds the
 * PlayerController on this object or a parent, colours both bars, and loads the local record for
 * the loaded level once. Each Update then reads shield and race state from that controller,
 * resizes the bar and switches the text objects on or off. The time text is rebuilt from scratch
 * every frame.
 */
using UnityEngine;

/// <summary>
/// The player shield bar and race timer
/// </summary>
public class PlayerDecoration : MonoBehaviour
{
    public GameObject bar;
    public GameObject grayBar;
    public GameObject raceTimeText;
    public GameObject racePortIndicator;
    public GameObject racePortCircle;
    public GameObject playerNameText;

    /// <summary>
    /// Found in Start on this object or a parent; Update uses it without a null check.
    /// </summary>
    private PlayerController playerController;
    /// <summary>
    /// Best local result for the loaded level, read once in Start; the checks below treat null as
    /// no record, so then no time is highlighted.
    /// </summary>
    private RaceResult currentLevelLocalRecord;

    /// <summary>
    /// The max width and height of the shield bar
    /// </summary>
    private float barWidth = 14;
    private float barHeight = 2;

    // Use this for initialization
    void Start()
    {
        playerController = gameObject.GetComponentInParent<PlayerController>();
        grayBar.GetComponent<Renderer>().material.color = new Color(0.3f, 0.3f, 0.3f, 1.0f);
        bar.GetComponent<Renderer>().material.color = new Color(0.1f, 0.7f, 0.1f, 1.0f);
        // The gray bar always stays at full size as the background, so the coloured bar shows the
        // remaining fraction against it.
        grayBar.transform.localScale = new Vector3(barWidth, barHeight, 1);
        currentLevelLocalRecord = RaceRecords.GetLocalRaceRecord(GlobalModel.getInstance().currentGame.loadedLevel.info.levelId);
    }

    // Update is called once per frame
    void Update()
    {
        SetRotation();
        float percent = playerController.GetShieldPercent();

        // Only the width follows the shield fraction: 0.5 gives 7 of the 14 units.
        bar.transform.localScale = new Vector3(barWidth * percent, barHeight, 1);
        if (GlobalModel.getInstance().currentGame.gameSettings.gameMode == GameMode.Race && playerController.GetPlayerInfo() != null && playerController.GetPlayerInfo().local)
        {
            raceTimeText.SetActive(true);
            racePortIndicator.SetActive(true);
            racePortCircle.SetActive(true);
            playerNameText.SetActive(false);
            string timeText = string.Empty;
            float totalTime = 0.0f;
            int lapNr = 0;
            // Each finished lap is put in front of the text, so the newest lap ends up on top. A
            // lap is highlighted only when the record has a lap at the same index and this lap is
            // faster.
            foreach (float time in playerController.GetPlayerInfo().raceLapTimes)
            {
                if (currentLevelLocalRecord != null && 
                    currentLevelLocalRecord.lapTimes.Count > lapNr && 
                    time < currentLevelLocalRecord.lapTimes[lapNr])
                {
                    timeText = "<color=#88ff8888><i>" + FormatLapTime(time) + "</i></color>\n" + timeText;
                }
                else
                {
                    timeText = "<color=#ffffff60><i>" + FormatLapTime(time) + "</i></color>\n" + timeText;
                }
                totalTime += time;
                lapNr++;
            }
            // Below three finished laps the race is still running, so the live lap time goes on
            // top; e.g. laps 10.5 and 11.2 give the lines: running time, 11.20, 10.50.
            if (playerController.GetPlayerInfo().raceLapTimes.Count < 3)
            {
                timeText = "<i>" + FormatLapTime(Time.time - playerController.GetPlayerInfo().currentRaceLapStarted) + "</i>\n" + timeText;
            }
            else
            {
                // From three laps on, the total replaces the live time and is highlighted when it
                // equals or beats the record total.
                if (currentLevelLocalRecord != null && totalTime <= currentLevelLocalRecord.totalTime)
                {
                    timeText = "<color=#88ff88ff><i>" + FormatLapTime(totalTime) + "</i></color>\n" + timeText;
                }
                else
                {
                    timeText = "<color=#ffffffc0><i>" + FormatLapTime(totalTime) + "</i></color>\n" + timeText;
                }
            }
            raceTimeText.GetComponent<TextMesh>().text = timeText;
            racePortIndicator.GetComponent<TextMesh>().text = "" + playerController.GetPlayerInfo().nextRaceGateNumber;
        }
        else
        {
            // Outside the local race view, the nickname is shown only when the game has more than
            // two players.
            if (playerController.GetPlayerInfo() != null && GlobalModel.getInstance().currentGame.players.Count > 2)
            {
                playerNameText.GetComponent<TextMesh>().text = playerController.GetPlayerInfo().nickname;
                playerNameText.SetActive(true);
            }
            else
            {
                playerNameText.SetActive(false);
            }
            raceTimeText.SetActive(false);
            racePortIndicator.SetActive(false);
            racePortCircle.SetActive(false);
        }
    }

    /// <summary>
    /// Two decimal places with rounding, e.g. 9.876 gives "9.88".
    /// </summary>
    private string FormatLapTime(float lapTime)
    {
        return string.Format("{0:0.00}", lapTime);
    }

    /// <summary>
    /// Get the current world rotation and negate it to set the rotation of the decoration
    /// </summary>
    private void SetRotation()
    {
        gameObject.transform.rotation = Quaternion.Euler(0, 0, -playerController.transform.rotation.z);
    }
}
