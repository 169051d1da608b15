/*
 * Tests that start the host at a named scene and type the commands a player would, then check
 * scene names, texts, menu screens, PlayerPrefs and the lines the host prints. The printed list
 * collects that output, and the constructor empties it so that each test sees only its own lines.
 * ToMenu goes from the network start-up scene through the Play button to the Menu scene, which
 * most tests use as their starting point.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Start-up and the menu, typed into the host as a player would.
public class StartupAndMenuTests : GameTest {
	/// <summary>
	/// Must be static, because a constructor initializer cannot use instance members when it passes
	/// printed.Add to the base class; since the list is shared by every instance, it is cleared for
	/// each test.
	/// </summary>
	static readonly List<string> printed = new List<string>();

	public StartupAndMenuTests() : base(printed.Add) {
		printed.Clear();
	}

	void ToMenu() {
		EngineHost.Start("CreateNetworkService");
		Run("frames 2", "click PlayButton", "frames 2");
		Assert.Equal("Menu", EngineHost.sceneName);
	}

	[Fact]
	public void StartUpShowsTheBestBeforeWarningThenTheLogoScreenWithVersionAndNoNetworkMessage() {
		// Started from BlackScreen, the game shows the warning scene within 5 frames; pressing
		// Space moves on to the logo screen, and after 30 frames without a network its message
		// appears.
		EngineHost.Start("BlackScreen");
		Run("frames 5");
		Assert.Equal("WarningIfOldVersion", EngineHost.sceneName);
		Assert.Contains("too old", Text("WarningText"));
		Run("key Space", "frames 2");
		Assert.Equal("LogoScreen", EngineHost.sceneName);
		Assert.Equal("v1.0.07", Text("VersionText"));
		Assert.NotEqual("", Text("CreditLine"));
		Run("frames 30");
		Assert.Equal("No network?", Text("MessageText"));
	}

	[Fact]
	public void LogoScreenLinksCreditsPlayAndEscape() {
		EngineHost.Start("CreateNetworkService");
		// Each link click prints its URL, and the loop below finds every URL in printed.
		Run("frames 2", "click FacebookLink", "click TwitterLink", "click DownloadLink", "click Copyright");
		foreach (string url in new[] { "https://facebook.com/examplegamepage", "https://twitter.com/examplegamepage", "http://www.gamesite.example", "http://game-homepage.example/" }) {
			Assert.Contains(printed, line => line.Contains(url));
		}
		Run("click CreditsButton", "frames 1");
		Assert.Equal("Credits", EngineHost.sceneName);
		Run("key Escape", "key Escape");
		Assert.Equal("LogoScreen", EngineHost.sceneName);
		Run("click PlayButton", "frames 2");
		Assert.True(Program.Find("LoginPanel").activeSelf);
		// From the open login panel, two Escape presses ask the host to quit.
		Run("key Escape", "key Escape");
		Assert.True(EngineHost.quitRequested);
	}

	[Fact]
	public void CreditsResetControlsKeepsOnlyTheRestoredKeys() {
		EngineHost.Start("CreateNetworkService");
		Run("frames 2", "click CreditsButton", "frames 1");
		// Both keys are set before the reset, which must keep the last email used and delete the
		// stored rotational speed.
		PlayerPrefs.SetString(PlayerPrefsKeys.UserLastEmailUsed, "pilot");
		PlayerPrefs.SetFloat(PlayerPrefsKeys.RotationalSpeed, 5f);
		Run("click ResetControlsButton", "frames 1");
		Assert.Equal("Menu", EngineHost.sceneName);
		Assert.Equal("pilot", PlayerPrefs.GetString(PlayerPrefsKeys.UserLastEmailUsed));
		Assert.False(PlayerPrefs.HasKey(PlayerPrefsKeys.RotationalSpeed));
	}

	[Fact]
	public void PlayOfflineShowsBothPlayersThenLoginLogoutReturnsToLogin() {
		ToMenu();
		Run("click PlayOfflineButton", "frames 1");
		Assert.Equal(MenuModel.Screen.LevelSelector, menu.screen);
		Assert.Equal("Player 1", Text("FirstPlayerLabel"));
		Assert.Equal("Player 2", Text("SecondPlayerLabel"));
		Assert.Equal("Login", Text("LoginLogoutText"));
		Run("click SecondPlayerButton", "frames 1");
		Assert.Equal("No second player", Text("SecondPlayerLabel"));
		Assert.Equal("Add", Text("SecondPlayerText"));
		Run("click LoginLogoutButton", "frames 1");
		Assert.Equal(MenuModel.Screen.Login, menu.screen);
		// After logging out, the first child of MenuBarView is hidden.
		Assert.False(Program.Find("MenuBarView").transform.GetChild(0).gameObject.activeSelf);
	}

	[Fact]
	public void OnMobilePlayOfflineHasOnePlayerAndImmediatePlayTwo() {
		// The Android override takes the mobile path: offline play has a single local player, and
		// ImmediatePlay from the login screen adds Player 2.
		Application.platformOverride = RuntimePlatform.Android;
		ToMenu();
		Run("click PlayOfflineButton", "frames 1");
		Assert.Single(menu.localPlayers);
		Assert.Equal("No second player", Text("SecondPlayerLabel"));
		Run("click LoginLogoutButton", "frames 1", "button ImmediatePlay", "frames 1");
		Assert.Equal(MenuModel.Screen.LevelSelector, menu.screen);
		Assert.Equal("Player 2", Text("SecondPlayerLabel"));
	}

	[Fact]
	public void LoginWithAnEmptyUsernameAsksForIt() {
		ToMenu();
		Run("click LoginButton", "frames 1");
		Assert.Equal("Enter username or email", Text("Error"));
		Assert.Equal(MenuModel.Screen.Login, menu.screen);
	}

	[Fact]
	public void ExitDialogAsksThenExitsOrReturns() {
		ToMenu();
		Run("click PlayOfflineButton", "frames 1", "click QuitButton", "frames 1");
		Assert.Equal("Exit the game?", Text("ExitQuestion"));
		AudioSource music = Music.GetInstance().GetComponent<AudioSource>();
		// Music is switched off while the exit dialog is open; ExitButton only flags a quit, so
		// the test can still return to the game and check that the dialog closes and the music
		// comes back.
		Assert.False(music.enabled);
		Run("click ExitButton");
		Assert.True(EngineHost.quitRequested);
		Run("click ReturnToGameButton", "frames 1");
		Assert.False(Program.Find("ExitGameDialogBox").transform.GetChild(0).gameObject.activeSelf);
		Assert.True(music.enabled);
	}
}
