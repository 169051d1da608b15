/*
 * Carries menu and game events between peers as legacy NetworkView RPCs and applies the incoming
 * ones to the shared MenuModel or hands them to the menu and game controllers. Each SendX method
 * calls Send with the string name of its RpcX counterpart, so the two names must stay identical.
 * Game settings and team member lists travel as MiniJSON strings and are rebuilt on arrival.
 * Clients are kept in MenuModel.clients, where the key "me" is the local client and the others are
 * removed on leaving.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

/// <summary>
/// Network service sends the menu and game messages to the other players, and receives theirs (legacy networking RPC).
/// Clients are identified by the userId of their first local player.
/// </summary>
public class NetworkService : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last NetworkService to wake up is the one returned.
    /// </summary>
    public static NetworkService instance { get; private set; }

    /// <summary>
    /// Hosts are registered with the master server under this game type name.
    /// </summary>
    private const string GAME_TYPE_NAME = "GF2";

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        // The object survives the scene change because Awake marked it DontDestroyOnLoad.
        SceneManager.LoadScene(Scenes.FirstSceneAfterBlackScreenAndWarnings);
    }

    private MenuModel Menu()
    {
        return GlobalModel.getInstance().menuModel;
    }

    private string MyClientId()
    {
        // Needs at least one local player; on an empty list the index throws.
        return Menu().localPlayers[0].user.userId;
    }

    private void Send(string rpcName, params object[] args)
    {
        // RPCMode.Others does not run the method on this peer, so a sender that also needs the
        // effect must call the Rpc method itself, as KickPlayer does.
        GetComponent<NetworkView>().RPC(rpcName, RPCMode.Others, args);
    }

    public void SendGameEnded()
    {
        Send("RpcGameEnded");
    }

    [RPC]
    public void RpcGameEnded()
    {
        MenuSingleton.instance.gameController.GameEnded();
    }

    public void SendGoingToLobby()
    {
        Send("RpcGoingToLobby");
    }

    [RPC]
    public void RpcGoingToLobby()
    {
        MenuSingleton.instance.gameOverController.OtherPlayerWentToLobby();
    }

    public void SendPlayerLeavingParty()
    {
        Send("RpcPlayerLeavingParty");
    }

    [RPC]
    public void RpcPlayerLeavingParty()
    {
        MenuSingleton.instance.gameOverController.OtherPlayerLeftParty();
    }

    // Back in the lobby: the others must know our level is loaded again, or no rematch can be started
    public void ForcedToLobby()
    {
        if (Menu().loadedLevel != null)
        {
            SendLevelLoaded(Menu().loadedLevel);
        }
    }

    public void LeaveNetworkGame(bool isServer)
    {
        if (isServer)
        {
            // Only the host has a master server registration to remove.
            MasterServer.UnregisterHost();
        }
        Network.Disconnect();
        // The keys are copied because removing from a dictionary while enumerating its Keys
        // throws; the local "me" entry is kept.
        foreach (string clientId in new List<string>(Menu().clients.Keys))
        {
            if (clientId != "me")
            {
                Menu().clients.Remove(clientId);
            }
        }
    }

    public void SendLevelSelected(Level level)
    {
        Send("RpcLevelSelected", level.levelId);
    }

    [RPC]
    public void RpcLevelSelected(string levelId)
    {
        // Every client, "me" included, becomes not loaded, so each must report again through
        // RpcLevelLoaded for the new level.
        foreach (ClientModel c in Menu().clients.Values)
        {
            c.levelLoaded = false;
        }
        // The id is looked up in this peer's own level index, so both peers need the same index.
        MenuSingleton.instance.levelSelectorController.LoadLevel(ResourceLoaderUtils.ListAvailableLevels()[levelId]);
    }

    public void SendLevelLoaded(LevelAssetModel level)
    {
        Send("RpcLevelLoaded", MyClientId(), level.info.levelId);
    }

    [RPC]
    public void RpcLevelLoaded(string clientId, string levelId)
    {
        MenuSingleton.instance.levelSelectorController.RemoteLoadLevelCompleted(clientId, levelId);
    }

    public void SendGameStarted()
    {
        Send("RpcGameStarted");
    }

    [RPC]
    public void RpcGameStarted()
    {
        MenuSingleton.instance.lobbyController.GameStarted();
    }

    public void SendGameSettingsChanged(Dictionary<GameSettingsModel.FieldName, object> settings)
    {
        Send("RpcGameSettingsChanged", MiniJSON.Json.Serialize(settings));
    }

    [RPC]
    public void RpcGameSettingsChanged(string json)
    {
        Dictionary<GameSettingsModel.FieldName, object> settings = new Dictionary<GameSettingsModel.FieldName, object>();
        foreach (KeyValuePair<string, object> field in (Dictionary<string, object>)MiniJSON.Json.Deserialize(json))
        {
            // Enum.Parse throws on a name this peer does not know, which abandons the whole update
            // before anything is merged; values stay as MiniJSON returned them.
            settings[(GameSettingsModel.FieldName)Enum.Parse(typeof(GameSettingsModel.FieldName), field.Key)] = field.Value;
        }
        Menu().gameSettings.MergeFromDictionary(settings);
    }

    public void SendGameCountdownStarted(float time)
    {
        Send("RpcGameCountdownStarted", time);
    }

    [RPC]
    public void RpcGameCountdownStarted(float time)
    {
        MenuSingleton.instance.lobbyController.GameCountdownStarted(time);
    }

    public void AnnouncePublicly(string userId, string nickname, long timeStamp)
    {
        // A userId "u1" and timeStamp 1700 give the session id "u1-1700".
        string sessionId = userId + "-" + timeStamp;
        MasterServer.RegisterHost(GAME_TYPE_NAME, nickname, sessionId);
        AnalyticsReporter.ReportNetworkSessionCreated(sessionId, nickname);
    }

    public void KickPlayer(UserModel player)
    {
        AnalyticsReporter.ReportUserKicked(player.userId);
        // The RPC reaches only the other peers, so the next line applies the kick locally as well.
        Send("RpcPlayerKicked", player.userId);
        RpcPlayerKicked(player.userId);
    }

    [RPC]
    public void RpcPlayerKicked(string userId)
    {
        // If the kicked user plays on this peer, the whole peer leaves the lobby; otherwise the
        // user is removed like a player who left.
        foreach (LocalPlayerModel localPlayer in Menu().localPlayers)
        {
            if (localPlayer.user.userId == userId)
            {
                MenuSingleton.instance.lobbyController.Leave();
                return;
            }
        }
        RpcPlayerLeft(userId);
    }

    public void UpdateTeamMembers(List<TeamModel> teams)
    {
        // The lists keep the order of teams, because the receiver matches them to its teams by
        // position.
        List<object> memberLists = new List<object>();
        foreach (TeamModel team in teams)
        {
            memberLists.Add(team.members);
        }
        Send("RpcTeamsChanged", MiniJSON.Json.Serialize(memberLists));
    }

    [RPC]
    public void RpcTeamsChanged(string json)
    {
        List<TeamModel> teams = new List<TeamModel>();
        foreach (object members in (List<object>)MiniJSON.Json.Deserialize(json))
        {
            TeamModel team = new TeamModel(((List<object>)members).ConvertAll(m => (string)m));
            // The name is taken from the local team at the same position, so the message may hold
            // no more lists than Menu().teams has.
            team.name = Menu().teams[teams.Count].name;
            teams.Add(team);
        }
        MenuSingleton.instance.lobbyController.TeamsChanged(teams);
    }

    public void SendPlayerJoined(UserModel player)
    {
        // The team number is sent as an int and used as an index into Menu().teams on arrival.
        Send("RpcPlayerJoined", MyClientId(), player.userId, player.nickname, player.team);
    }

    [RPC]
    public void RpcPlayerJoined(string clientId, string userId, string nickname, int team)
    {
        UserModel player = new UserModel(userId, nickname);
        player.team = team;
        Menu().players[userId] = player;
        Menu().teams[team].members.Add(userId);
        // A client is created only once, however many of its players join.
        if (!Menu().clients.ContainsKey(clientId))
        {
            Menu().clients[clientId] = new ClientModel();
        }
    }

    public void SendPlayerLeft(UserModel player)
    {
        Send("RpcPlayerLeft", player.userId);
    }

    [RPC]
    public void RpcPlayerLeft(string userId)
    {
        if (Menu().players.ContainsKey(userId))
        {
            // The player's team number finds the member list to remove from before the player
            // entry is deleted.
            Menu().teams[Menu().players[userId].team].members.Remove(userId);
            Menu().players.Remove(userId);
        }
        // Clients are keyed by the userId of their first local player, so this drops the client
        // only when that player leaves; for another userId Remove finds nothing and changes
        // nothing.
        Menu().clients.Remove(userId);
    }
}
