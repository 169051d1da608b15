/*
 * Holds one player's state for a running game: identity, team and place in it, local camera, stats
 * and race progress. CalculateRaceResult turns this into a RaceResult, summing the recorded lap
 * times into the total time and taking fuel and lives lost from the stats.
 */
using System.Collections.Generic;

public class PlayerInfo {
    public string userId;
    public string nickname;
    public int team;
    public int teamMember; // Index within the team
    public bool local;
    public int localCamera;
    public GameStats stats = new GameStats();
    public bool eliminated = false;
    public bool raceCompleted = false;
    public List<float> raceLapTimes = new List<float>();
    public float currentRaceLapStarted;
    public int nextRaceGateNumber = 1; // A race starts at gate 1

    public RaceResult CalculateRaceResult() {
        RaceResult result = new RaceResult();
        result.username = nickname;
        result.lapTimes = raceLapTimes;
        foreach (float lapTime in raceLapTimes) {
            result.totalTime += lapTime;
        }
        result.fuel = stats.fuel;
        result.livesLost = stats.livesLost;
        return result;
    }
}
