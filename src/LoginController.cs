/*
 * Prepares the menu model for an online or offline session. Each path sets the analytics
 * permission, the screen and a single local player, then resets the party members.
 */
using System;
using UnityEngine;

public class LoginController
{
    private MenuModel menu;
    private PlayerMenuController playerMenuController;

    public LoginController()
    {
        
    }

    public LoginController(MenuModel menu, PlayerMenuController playerMenuController)
    {
        this.menu = menu;
        this.playerMenuController = playerMenuController;
    }

    public void PlayOnline(String userId, String nickname)
    {
        menu.online = true;
        menu.screen = MenuModel.Screen.OnlineMenu;

        SetLocalPlayer(userId, nickname);
        playerMenuController.ResetPartyMembers();

        // Clears stored race records when the player goes online.
        RaceRecords.ClearCache();
        AnalyticsReporter.SetAllowedToReport(AnalyticsReporter.AllowedToReport.Yes);
    }

    public void PlayOffline(String userId, String nickname, bool forceAddSecondPlayer)
    {
        // Only "true" or "false", ignoring case and surrounding spaces, decide the permission; any
        // other value, including the empty string Unity returns for a missing key, leaves the
        // question pending.
        string allowStats = PlayerPrefs.GetString(PlayerPrefsKeys.AllowOfflineStats);
        if (allowStats != null && allowStats.Trim().ToLowerInvariant().Equals("true"))
        {
            AnalyticsReporter.SetAllowedToReport(AnalyticsReporter.AllowedToReport.Yes);
        }
        else if (allowStats.Trim().ToLowerInvariant().Equals("false"))
        {
            AnalyticsReporter.SetAllowedToReport(AnalyticsReporter.AllowedToReport.No);
        }
        else
        {
            AnalyticsReporter.SetAllowedToReport(AnalyticsReporter.AllowedToReport.PendingQuestion);
        }

        menu.online = false;
        menu.screen = MenuModel.Screen.LevelSelector;

        SetLocalPlayer(userId, nickname);
        playerMenuController.ResetPartyMembers();

        // Desktop builds always start offline play with a second player, and other platforms do so
        // only when forced.
        if (PlatformUtil.IsDesktop() || forceAddSecondPlayer)
        {
            MenuSingleton.instance.playerController.AddSecondPlayer();
        }
    }

    private void SetLocalPlayer(string userId, string nickname)
    {
        menu.localPlayers.Clear();
        LocalPlayerModel localPlayer = new LocalPlayerModel();
        // The one local player uses camera 0 and replaces any earlier local players.
        localPlayer.localCamera = 0;
        localPlayer.user = new UserModel(userId, nickname);
        menu.localPlayers.Add(localPlayer);
    }
}
