using System.Collections.Generic;

public class MenuModel {
    public enum Screen {
        Login,
        OnlineMenu,
        LevelSelector,
        GameLobby,
        HowToPlay,
        GameStarting,
        Game,
        GameOver
    }

    public Screen screen = Screen.Login;
    public bool online = false;
    public NetworkSession networkSession;
    public Level selectedLevel;
    public LevelAssetModel loadedLevel;
    public Dictionary<string, ClientModel> clients = new Dictionary<string, ClientModel> { { "me", new ClientModel() } };
    public List<LocalPlayerModel> localPlayers = new List<LocalPlayerModel>();
    public Dictionary<string, UserModel> players = new Dictionary<string, UserModel>();
    // Team 0 is white, team 1 is blue (as the player prefabs and lobby panels)
    public List<TeamModel> teams = new List<TeamModel> { new TeamModel { name = "White" }, new TeamModel { name = "Blue" } };
    public GameSettingsModel gameSettings = new GameSettingsModel();
    public float startGameTime;

    public bool IsSelectedLevelLoaded() {
        return selectedLevel != null && loadedLevel != null && loadedLevel.info.levelId.Equals(selectedLevel.levelId);
    }

    /// <summary>
    /// Forgets the selected and loaded level, before the level index is loaded again.
    /// </summary>
    public void ResetAvailableLevels() {
        selectedLevel = null;
        loadedLevel = null;
    }
}
