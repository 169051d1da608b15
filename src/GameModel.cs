/*
 * Holds one game's state: players keyed by user id, teams, lives per team, level, settings and
 * local stats. It answers whether the race is over and which teams are still alive.
 */
using System.Collections.Generic;

public class GameModel {
    public string gameId;
    public Dictionary<string, PlayerInfo> players = new Dictionary<string, PlayerInfo>();
    public List<TeamModel> teams;
    public LevelAssetModel loadedLevel;
    public GameSettingsModel gameSettings;
    public bool networked;
    public bool server;
    public int[] livesRemaining;
    public int[] livesLost;
    public GameStats stats = new GameStats(); // Stats of the local players

    /// <summary>
    /// Returns false at the first player whose race is not completed; with no players it returns
    /// true.
    /// </summary>
    public bool HasAllPlayersCompletedRace() {
        foreach (PlayerInfo player in players.Values) {
            if (!player.raceCompleted) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// The teams that still have a player who is not eliminated.
    /// </summary>
    public List<TeamModel> GetAliveTeams() {
        List<TeamModel> aliveTeams = new List<TeamModel>();
        // A team is added once, at its first non-eliminated player. For example, with teams
        // [white, blue] and only a blue player left, the result is [blue].
        for (int team = 0; team < teams.Count; team++) {
            foreach (PlayerInfo player in players.Values) {
                if (player.team == team && !player.eliminated) {
                    aliveTeams.Add(teams[team]);
                    break;
                }
            }
        }
        return aliveTeams;
    }
}
