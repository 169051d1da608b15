/// <summary>
/// Holds scene names as string constants; Logo and FirstSceneAfterBlackScreenAndWarnings both name
/// the same scene, LogoScreen.
/// </summary>
public class Scenes
{
    public const string CreateNetworkService = "CreateNetworkService";
    public const string Logo = "LogoScreen";
    public const string NewMenuSystem = "Menu";
    public const string Game = "Game";
    public const string Credits = "Credits";
    public const string CheckBestBefore = "WarningIfOldVersion";
    public const string FirstSceneAfterBlackScreenAndWarnings = "LogoScreen";
}
