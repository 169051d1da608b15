/// <summary>
/// The lobby's game modes. Dogfight comes first, so it is the zero value.
/// </summary>
public enum GameMode {
    Dogfight, // Default
    Race
}
