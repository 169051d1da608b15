using System;

public class GameStats {
    public float fuel;
    public float damageTaken;
    public int livesLost;

    private int[] shotCounts = new int[Enum.GetValues(typeof(ShotType)).Length];

    public void AddShot(ShotType type) {
        shotCounts[(int)type]++;
    }

    public int ShotCount(ShotType type) {
        return shotCounts[(int)type];
    }

    /// <summary>
    /// Number of secondary weapons fired (every shot that is not a primary Shot).
    /// </summary>
    public int SpecialCount() {
        int count = 0;
        foreach (int shotCount in shotCounts) {
            count += shotCount;
        }
        return count - ShotCount(ShotType.Shot);
    }
}
