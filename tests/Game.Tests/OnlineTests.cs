/*
 * Runs the game against an account server started for each test on a loopback port, with its data
 * copied to a temporary folder so that sign-ups and posted events change only the copy. Each test
 * restarts the game to the login screen with ToLogin and drives it by typed commands. Restart
 * keeps PlayerPrefs, which are now stored inside the copied data, and that is how a remembered
 * login carries over. Assertions read UI text, the menu model, and what the server recorded in
 * AccountServer.events and racePaths.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Online play through the host, against the stand-in server started here on a free port with a copy of its data.
public class OnlineTests : GameTest {
	/// <summary>
	/// A new folder is made for each test, and Dispose deletes it together with everything written
	/// there.
	/// </summary>
	readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
	readonly HttpListener server;

	public OnlineTests() {
		string shipped = Path.Combine(repo, "stubs/AccountServer/data");
		foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories)) {
			string copy = Path.Combine(data, Path.GetRelativePath(shipped, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		// Binding port 0 lets the system choose a free port, which is read and then released for
		// the server to take.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		server = AccountServer.Start(port, data, Path.Combine(repo, "Resources/levels"));
		// Points the game's web requests at the local server.
		EngineHost.wwwBase = "http://127.0.0.1:" + port;
		// PlayerPrefs move into the copied data, so they are removed along with the folder.
		PlayerPrefs.path = Path.Combine(data, "playerprefs.json");
	}

	public override void Dispose() {
		server.Stop();
		Directory.Delete(data, true);
	}

	// A (re)start of the game up to the login screen.
	void ToLogin() {
		// Restart keeps PlayerPrefs, so a saved login reaches the next start.
		Restart();
		EngineHost.Start("CreateNetworkService");
		Run("frames 2", "click PlayButton", "frames 2");
	}

	void LogIn(string name, string password) {
		Run("type EmailField " + name, "type PasswordField " + password, "click LoginButton", "frames 2");
	}

	static bool Posted(string eventType) {
		return AccountServer.events.Exists(e => e["event_type"] == eventType);
	}

	[Fact]
	public void LoginShowsTheOnlineMenuFetchesTheLevelIndexAndLogoutReturnsToLogin() {
		ToLogin();
		LogIn("pilot@example.com", "letmein");
		Assert.Equal(MenuModel.Screen.OnlineMenu, menu.screen);
		Assert.Equal("pilot", Text("FirstPlayerLabel"));
		Assert.Equal("Logout", Text("LoginLogoutText"));
		Assert.Equal(2, ResourceLoaderUtils.ListAvailableLevelId().Count);
		// The coroutine is drained by hand without running frames, and the callback must never run
		// for a level the server does not have.
		IEnumerator missingImage = ResourceLoaderUtils.LoadImageFromFileOrByHttp("GRNoSuchLevel", "_destructible", "https://account.levelhub.example/leveldata/", pixels => Assert.Fail("a failed download gave an image"));
		while (missingImage.MoveNext()) {
		}
		Run("click LoginLogoutButton", "frames 1");
		Assert.Equal(MenuModel.Screen.Login, menu.screen);
		Assert.True(Program.Find("LoginPanel").activeSelf);
	}

	[Fact]
	public void WrongPasswordShowsTheServersMessageAndAnEmptyOneAsksForIt() {
		ToLogin();
		LogIn("pilot", "guess");
		Assert.Equal("Wrong password", Text("Error"));
		// Typing nothing after the field name empties the password, which brings up a different
		// message from the wrong password one.
		Run("type PasswordField ", "click LoginButton", "frames 1");
		Assert.Equal("Enter password", Text("Error"));
		Assert.Equal(MenuModel.Screen.Login, menu.screen);
	}

	[Fact]
	public void RememberMeLogsInWithTheTokenOnTheNextStart() {
		ToLogin();
		LogIn("racer", "racer123");
		// A second start after a successful login fills in the name but not the typed password,
		// and a click logs in again.
		ToLogin();
		Assert.Equal("racer", Program.Find("EmailField").GetComponent<InputField>().text);
		Assert.NotEqual("racer123", Program.Find("PasswordField").GetComponent<InputField>().text);
		Run("click LoginButton", "frames 2");
		Assert.Equal("racer", Text("FirstPlayerLabel"));
	}

	[Fact]
	public void SignUpInGameCreatesTheAccountAndLogsIn() {
		Application.platformOverride = RuntimePlatform.Android;
		ToLogin();
		// An unknown name at login leads on to account creation, which is given an email here.
		Run("type EmailField rookie", "click LoginButton", "frames 2");
		Run("type EmailOrUsernameField rookie@example.org", "click CreateAccountButton", "frames 2");
		Assert.Equal(MenuModel.Screen.OnlineMenu, menu.screen);
		Assert.Equal("rookie", Text("FirstPlayerLabel"));
		// The new account is written to the copied accounts file.
		Assert.Contains("rookie@example.org", File.ReadAllText(Path.Combine(data, "accounts.json")));
	}

	[Fact]
	public void ProgramStartAndLoginEventsReachTheServer() {
		ToLogin();
		Assert.True(Posted("ProgramStarted"));
		LogIn("pilot", "letmein");
		Assert.True(Posted("ClientLoginSucceeded"));
	}

	// Offline, the lobby asks whether statistics may be sent; until then events wait.
	[Fact]
	public void OfflineEventsWaitForThePermission() {
		ToLogin();
		// The lobby asks for permission, and the LevelLoaded event is held back until Allow is
		// clicked.
		Run("click PlayOfflineButton", "frames 2", "click Thumbnail", "frames 1", "click Thumbnail", "frames 20");
		Assert.False(Posted("LevelLoaded"));
		Run("click AllowButton", "frames 60");
		Assert.True(Posted("LevelLoaded"));
	}

	[Fact]
	public void OfflineEventsAreDroppedWhenDisallowed() {
		ToLogin();
		Run("click PlayOfflineButton", "frames 2", "click Thumbnail", "frames 1", "click Thumbnail", "frames 20", "click DisallowButton", "frames 60");
		Assert.False(Posted("LevelLoaded"));
	}

	// A race with statistics allowed posts its path; the level loaded on the next start shows the server's record and path.
	[Fact]
	public void ARacePostsItsPathAndTheNextLoadShowsTheWorldRecordAndTrail() {
		ToLogin();
		// SecondPlayerButton toggles off the second player that a desktop start adds, so one ship
		// races.
		Run("click PlayOfflineButton", "frames 2", "click SecondPlayerButton", "frames 1", "click Thumbnail", "frames 1", "click Thumbnail", "frames 20");
		Run("click AllowButton", "click StartGameButton", "frames 120");
		// The array is indexed by gate number, 1 to 4, so slot 0 stays empty.
		RaceGateBehaviour[] gates = new RaceGateBehaviour[5];
		foreach (GameObject root in EngineHost.Roots()) {
			RaceGateBehaviour gate = root.GetComponent<RaceGateBehaviour>();
			if (gate != null) {
				gates[gate.raceGateNumber] = gate;
			}
		}
		Rigidbody2D ship = GameObject.FindGameObjectsWithTag("GF2Player")[0].GetComponent<Rigidbody2D>();
		// Twelve jumps with gate % 4 + 1 visit gates 1, 2, 3, 4 three times in order, with ten
		// frames at each one for the pass to register.
		for (int gate = 0; gate < 12; gate++) {
			ship.position = gates[gate % 4 + 1].transform.position;
			ship.velocity = Vector2.zero;
			Run("frames 10");
		}
		// These frames after the last gate let the race end and its path be posted.
		Run("frames 400");
		Assert.Single(AccountServer.racePaths);
		ToLogin();
		Run("click PlayOfflineButton", "frames 2", "click SecondPlayerButton", "frames 1", "click Thumbnail", "frames 1", "click Thumbnail", "frames 20");
		// The record holder is named by the first local player's user id, as offline play names
		// it.
		string user = DeviceId.Get() + "lp1";
		Assert.StartsWith("1. " + user + "  ", Text("LocalRecords"));
		Assert.Equal(user, RaceRecords.GetRacePath("DECanyonRun").username);
		Run("click StartGameButton", "frames 120");
		// The trail drawn in the next race takes its points from the path the server returned.
		Assert.Equal(2000, Program.Find("RaceTrail").GetComponent<LineRenderer>().positionCount);
	}

	[Fact]
	public void LogoScreenShowsTheMessageOfTheDayAndThatTheVersionIsOutdated() {
		// From the black screen, Return leads to the logo screen, whose message and version texts
		// come from the server.
		EngineHost.Start("BlackScreen");
		Run("frames 5", "key Return", "frames 30");
		Assert.Equal("Welcome back, pilot! New race levels are out: beat the world records.", Text("MessageText"));
		Assert.Equal("v1.0.07\n(outdated, click to update!)", Text("VersionText"));
	}
}
