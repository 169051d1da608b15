/*
 * Drives the lobby screen by polling the shared menu model from GlobalModel every frame and
 * mirroring it into UI widgets: the lobby root child, the start and change-level buttons, the
 * selected level, the game mode, race results and the per-team player buttons. Button handlers do
 * not edit the model themselves; they forward to the lobby controller on MenuSingleton. Once the
 * menu is in GameStarting, Update runs a half-second countdown with sound and a growing shadow
 * label, then calls the controller's StartGame after the start time passes. A modal asks desktop
 * players about offline statistics while no choice is stored and is hidden whenever the menu is
 * online.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class LobbyView : MonoBehaviour
{
	public Text countdownTimerText;
    public Text countdownTimerDarkText;
    public Button startGameButton;
    public Button playerTeamEntryButtonPrefab;
    public GameObject whiteTeamPanel;
    public GameObject blueTeamPanel;
    public AnalyticsOfflineCheckbox analyticsCheckbox;
    public Image modalDialogShade;
    public GameObject modalDialog;
    public Button changeLevelButton;
    public RawImage selectedLevelDisplay;
	public AudioClip countdownAudioClip;
	public Text selectedLevelName;
	public Text selectedLevelAuthor;
    public RawImage selectedLevelDisplayWide;
    public Text selectedLevelNameWide;
    public Text selectedLevelAuthorWide;

    public ToggleButtons gameModeButtons;
    public ShowBasedOnGameMode rightSide;

    private GameMode currentGameMode;
    /// <summary>
    /// Static, so one value is shared by all instances. Once set, it stays set, and later level
    /// selections stop forcing the level's default game mode.
    /// </summary>
    private static bool hasChangedGameMode = false;

    private List<Button> whiteTeamButtons = new List<Button>();
    private List<Button> blueTeamButtons = new List<Button>();

    public RaceResultDisplay raceResultDisplay;

    /// <summary>
    /// Font size of the shadow countdown label. It resets to 200 on each new number and grows by
    /// one per frame, so the shadow swells once per tick.
    /// </summary>
    private int countdownTimerDarkTextSize = 200;
    /// <summary>
    /// When true, the next UpdateTeamLists rebuilds both team lists even if the counts match. It is
    /// set on every frame the lobby is not shown, so returning to the lobby always rebuilds.
    /// </summary>
    private bool updateTeamsForced = true;

    public void Awake()
    {
        CheckIfOfflineStatsDialogShouldBeVisible();
    }

    private void CheckIfOfflineStatsDialogShouldBeVisible()
    {
        // An empty default means no choice is recorded. The dialog is shown only on desktop with a
        // missing or empty value; every other platform hides it.
        string allowStats = PlayerPrefs.GetString(PlayerPrefsKeys.AllowOfflineStats, string.Empty);

        if (PlatformUtil.IsDesktop())
        {
            if (allowStats == null || allowStats.Length == 0)
            {
                SetDialogBoxVisible(true);
                return;
            }
        }

        SetDialogBoxVisible(false);
    }

    private void SetDialogBoxVisible(bool visible)
    {
        modalDialog.SetActive(visible);
        modalDialogShade.gameObject.SetActive(visible);
    }

	public void Update()
	{
        if (transform.childCount == 0)
        {
            return; // Hack: Due to hiding instead of destroy, Update is being called on soon to be destroyed object.
        }

        MenuModel menu = GlobalModel.getInstance().menuModel;

        // Online always hides the dialog. Offline re-reads the stored preference every frame, so
        // the dialog follows whatever value is currently saved.
        if (menu.online)
        {
            SetDialogBoxVisible(false);
        }
        else
        {
            CheckIfOfflineStatsDialogShouldBeVisible();
        }

        if (menu.screen == MenuModel.Screen.GameLobby)
        {
            transform.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
			// Clearing swaps in the black texture, so the texture check below fails again on
			// return and ShowSelectedLevel runs anew.
			ClearSelectedLevel();
            transform.GetChild(0).gameObject.SetActive(false);
        }

        if (menu.screen == MenuModel.Screen.GameLobby)
        {
            // Offline play can always start. The server can start only when every client reports
            // levelLoaded. Other network clients can neither start nor change the level.
            bool canStart = false;
            if (!menu.online)
            {
                canStart = true;
                changeLevelButton.gameObject.SetActive(true);
            }
            else if (Network.isServer)
            {
                canStart = true;
                changeLevelButton.gameObject.SetActive(true);
                foreach (ClientModel client in menu.clients.Values)
                {
                    if (!client.levelLoaded)
                    {
                        canStart = false;
                    }
                }
            }
            else
            {
                canStart = false;
                changeLevelButton.gameObject.SetActive(false);
            }

            startGameButton.gameObject.SetActive(canStart);
            if (canStart)
            {
                if (Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("ImmediatePlay"))
				{
					StartGame();
				}
            }

            // Comparing the shown texture with the loaded one acts as an "already displayed" flag,
            // so the level panel is filled only once per level.
            if (menu.IsSelectedLevelLoaded() && menu.loadedLevel.levelTexture != selectedLevelDisplay.texture)
            {
                ShowSelectedLevel(menu);
            }

            if (currentGameMode != menu.gameSettings.gameMode)
            {
                OnGameModeSelected(menu.gameSettings.gameMode);
            }

			// Reference comparison of the records object keeps the race results from being redrawn
			// on every frame.
			if (menu.IsSelectedLevelLoaded() && currentGameMode == GameMode.Race && raceResultDisplay.currentResults != menu.loadedLevel.raceRecords)
            {
				raceResultDisplay.ShowRaceResults(menu.loadedLevel.raceRecords, null, null, RaceRecords.GetRacePath(menu.loadedLevel.info.levelId), true, false);
            }

            UpdateTeamLists();
        }
        else
        {
            updateTeamsForced = true;
        }

		if (menu.screen == MenuModel.Screen.GameStarting)
		{
		    if (Time.time > menu.startGameTime)
			{
				countdownTimerText.text = string.Empty;
				countdownTimerDarkText.text = string.Empty;
				countdownTimerText.gameObject.SetActive(false);
				countdownTimerDarkText.gameObject.SetActive(false);
				countdownTimerDarkTextSize = 200;
				MenuSingleton.instance.lobbyController.StartGame();
			}
			else
			{
				// Ticks every half second, offset by 0.1 s. With 1.6 s left: (1.5)/0.5 = 3, shown
				// as "4". With 0.05 s left: -0.1 truncates to 0, shown as "1".
				int sec = (int)((menu.startGameTime - Time.time - 0.1f) / 0.5f);
				string countdownText = string.Empty + (sec + 1);
				// A change in the label marks a new tick. Only then does the sound play and the
				// shadow size reset.
				if (countdownTimerText.text != countdownText)
				{
					AudioSource source = GetComponent<AudioSource>();
					if (source.clip == null || source.clip != countdownAudioClip)
					{
						source.clip = countdownAudioClip;
					}
					source.Play();
					countdownTimerDarkTextSize = 200;
				}
				countdownTimerText.text = countdownText;
				countdownTimerDarkText.text = countdownText;
				countdownTimerText.gameObject.SetActive(true);
			    countdownTimerDarkText.fontSize = countdownTimerDarkTextSize;
                countdownTimerDarkText.gameObject.SetActive(true);
                countdownTimerDarkTextSize++;
			}
		}
    }

    void UpdateTeamLists()
    {
        MenuModel menu = GlobalModel.getInstance().menuModel;
        
        // A list is rebuilt only when its member count differs from its button count or a rebuild
        // is forced.
        if (menu.teams[0].members.Count != whiteTeamButtons.Count || updateTeamsForced)
        {
            CreatePlayerButtons(menu, 0, whiteTeamButtons, whiteTeamPanel);
        }

        if (menu.teams[1].members.Count != blueTeamButtons.Count || updateTeamsForced)
        {
            CreatePlayerButtons(menu, 1, blueTeamButtons, blueTeamPanel);
        }

        updateTeamsForced = false;
    }

    /// <summary>
    /// Destroys the previous buttons, then creates one prefab instance per player on the given
    /// team. The prefab's child 0 must hold the name Text and child 1 the kick Button.
    /// </summary>
    private void CreatePlayerButtons(MenuModel menu, int team, List<Button> teamButtons, GameObject panel)
    {
        foreach (Button playerButton in teamButtons)
        {
            Destroy(playerButton.gameObject);
        }
        teamButtons.Clear();

        foreach (UserModel player in menu.players.Values)
        {
            if (player.team == team)
            {
                Button newButton = Instantiate(playerTeamEntryButtonPrefab);
                newButton.transform.SetParent(panel.transform);
                Text nameText = newButton.transform.GetChild(0).gameObject.GetComponent<Text>();
                nameText.text = player.nickname;

                // 1 - team swaps 0 and 1. The closure captures the player, so the team is read
                // when the button is clicked, not when it is built.
                newButton.onClick.AddListener(delegate { MenuSingleton.instance.lobbyController.ChangePlayerTeam(player, 1 - player.team); });

                // Kick buttons appear only for the server and only on remote players, never on the
                // host's own entry.
                if (menu.networkSession != null && menu.networkSession.isServer && !player.IsLocal())
                {
                    Button kickButton = newButton.transform.GetChild(1).gameObject.GetComponent<Button>();
                    kickButton.gameObject.SetActive(true);
                    kickButton.onClick.AddListener(delegate { MenuSingleton.instance.lobbyController.KickPlayer(player); });
                }
                
                teamButtons.Add(newButton);
            }
        }
    }

    public void AnnounceGame()
    {
        MenuSingleton.instance.lobbyController.AnnouncePublicly();
    }

	public void StartGame()
	{
        MenuSingleton.instance.lobbyController.StartGameCountdown();
    }

    public void ChangeLevel()
    {
		ClearSelectedLevel();
        MenuSingleton.instance.lobbyController.ChangeLevel();
        Debug.Log("Clearing displayed level");
    }

    public void Leave()
    {
		ClearSelectedLevel();
        MenuSingleton.instance.lobbyController.Leave();
    }

    private void ShowSelectedLevel(MenuModel menu)
    {
        selectedLevelDisplay.gameObject.SetActive(true);
        selectedLevelDisplay.texture = menu.loadedLevel.levelTexture;
        selectedLevelName.text = menu.loadedLevel.info.name;
        selectedLevelAuthor.text = "Designed by " + menu.loadedLevel.GetLevelAuthor();

        selectedLevelDisplayWide.gameObject.SetActive(true);
        selectedLevelDisplayWide.texture = menu.loadedLevel.levelTexture;
        selectedLevelNameWide.text = menu.loadedLevel.info.name;
        selectedLevelAuthorWide.text = "Designed by " + menu.loadedLevel.GetLevelAuthor();

		// Latches to true once the mode toggle reports any click, and then never resets.
		if (!hasChangedGameMode)
		{
			hasChangedGameMode = gameModeButtons.HasBeenClicked();
		}

		// Without a player choice, the level's default mode is selected. Otherwise the current
		// mode is kept unless this level does not support it, in which case Dogfight is selected.
		if (!hasChangedGameMode)
		{
			GameMode defaultGameMode = menu.loadedLevel.DefaultGameMode();
			gameModeButtons.SelectButtonFromName(defaultGameMode.ToString());
		}
		else if (!menu.loadedLevel.SupportsGameMode(menu.gameSettings.gameMode))
        {
			gameModeButtons.SelectButtonFromName(GameMode.Dogfight.ToString());
        }

        // Enables or disables each mode button by name, according to whether the level supports
        // that mode.
        foreach (GameMode gameMode in (GameMode[])Enum.GetValues(typeof(GameMode)))
        {
            gameModeButtons.SetAvailableFromName(gameMode.ToString(), menu.loadedLevel.SupportsGameMode(gameMode));
        }

        if(menu.loadedLevel.SupportsGameMode(GameMode.Race))
        {
            raceResultDisplay.ShowRaceResults(menu.loadedLevel.raceRecords, null, null, RaceRecords.GetRacePath(menu.loadedLevel.info.levelId), true, false);
        }
    }

    public void ShowHowToPlay()
    {
        GlobalModel.getInstance().menuModel.screen = MenuModel.Screen.HowToPlay;
    }

	private void ClearSelectedLevel()
	{
		// The black texture also makes the texture check in Update see a mismatch, which triggers
		// a redraw.
		selectedLevelDisplay.texture = Texture2D.blackTexture;
		selectedLevelName.text = string.Empty;
		selectedLevelAuthor.text = string.Empty;

        selectedLevelDisplayWide.texture = Texture2D.blackTexture;
        selectedLevelNameWide.text = string.Empty;
        selectedLevelAuthorWide.text = string.Empty;

        // Passing nulls and false empties the race results panel.
        raceResultDisplay.ShowRaceResults(null, null, null, null, false, false);
	}

    /// <summary>
    /// Records the choice through the checkbox and hides the modal and its shade.
    /// </summary>
    public void AllowStatsOffline()
    {
        analyticsCheckbox.SetStatisticsAllowed(true);
        modalDialog.SetActive(false);
        modalDialogShade.gameObject.SetActive(false);
    }

    public void DisallowStatsOffline()
    {
        analyticsCheckbox.SetStatisticsAllowed(false);
        modalDialog.SetActive(false);
        modalDialogShade.gameObject.SetActive(false);
    }

	public void GameModeSelected(GameObject button)
	{
        // The button's GameObject name must exactly match a GameMode member; otherwise Enum.Parse
        // throws.
        GameMode gameMode = (GameMode) Enum.Parse(typeof(GameMode), button.name);
		MenuSingleton.instance.lobbyController.SetGameMode(gameMode);
	}

	/// <summary>
	/// Called from Update when the model's mode differs from the cached one. Updating
	/// currentGameMode here makes it run once per change rather than every frame.
	/// </summary>
	public void OnGameModeSelected(GameMode gameMode)
	{
        currentGameMode = gameMode;
        Debug.Log("GameModeSelected: " + gameMode);
		gameModeButtons.SelectButtonFromName(gameMode.ToString());
        rightSide.SetGameMode(gameMode);
	}

}
