/// <summary>
/// The ways a game can end, from pressing Escape to finishing a race.
/// </summary>
public enum GameResult {
    EscapeWasPressed,
    Won,
    Lost,
    Draw,
    NoLivesLeft,
    RaceCompleted
}
