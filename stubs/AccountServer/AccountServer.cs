// Stand-in for the game's web services (the account API, analytics events, race records and race paths,
// the online level data, the message of the day and the latest version), on 127.0.0.1.
// Usage: AccountServer <port> [data folder, default stubs/AccountServer/data] [levels folder, default Resources/levels]
// The game reaches it through the engine stand-in's UNITY_WWW_BASE=http://127.0.0.1:<port>, so every host's
// paths are answered here (they do not collide).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading;

public static class AccountServer {
	// One account of accounts.json; password is the SHA-256 of the password (hex), null for accounts made in game.
	public class Account {
		public string userId;
		public string username;
		public string email;
		public string password;
		public Dictionary<string, string> rememberMe = new Dictionary<string, string>(); // device id -> token
	}

	static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
	static string dataFolder;
	static string levelsFolder;
	static List<Account> accounts;
	static string comment;

	// What the game posted, kept in memory.
	public static List<Dictionary<string, string>> events = new List<Dictionary<string, string>>();
	public static List<Dictionary<string, string>> racePaths = new List<Dictionary<string, string>>();

	public static void Main(string[] args) {
		Start(int.Parse(args[0]), args.Length > 1 ? args[1] : "stubs/AccountServer/data", args.Length > 2 ? args[2] : "Resources/levels");
		Thread.Sleep(Timeout.Infinite);
	}

	// Starts answering on 127.0.0.1:port; the caller stops it with Stop() on the listener.
	public static HttpListener Start(int port, string data, string levels) {
		dataFolder = data;
		levelsFolder = levels;
		JsonElement file = JsonDocument.Parse(File.ReadAllText(AccountsFile())).RootElement;
		comment = file.GetProperty("comment").GetString();
		accounts = file.GetProperty("accounts").Deserialize<List<Account>>(Options);
		events.Clear();
		racePaths.Clear();
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		listener.Start();
		Console.WriteLine("AccountServer on http://127.0.0.1:" + port + "/ data " + Path.GetFullPath(data) + ", levels " + Path.GetFullPath(levels));
		new Thread(() => {
			while (listener.IsListening) {
				HttpListenerContext context;
				try {
					context = listener.GetContext();
				} catch (Exception) {
					return;
				}
				try {
					Answer(context);
				} catch (Exception e) {
					Console.WriteLine("error " + context.Request.Url.AbsolutePath + ": " + e.Message);
					Send(context, 500, Error("Server error"));
				}
			}
		}) { IsBackground = true }.Start();
		return listener;
	}

	static string AccountsFile() {
		return Path.Combine(dataFolder, "accounts.json");
	}

	static void Answer(HttpListenerContext context) {
		string path = context.Request.Url.AbsolutePath;
		if (context.Request.HttpMethod == "POST") {
			Dictionary<string, string> form = ReadForm(context.Request);
			switch (path) {
			case "/api/authenticate":
				Authenticate(context, form);
				return;
			case "/api/userexists":
				string name = Field(form, "username");
				bool isEmail = name.Contains("@");
				Send(context, 200, Json(new Dictionary<string, object> {
					{ "exists", Find(name) != null }, { "type", isEmail ? "email" : "username" } }));
				return;
			case "/api/newaccount":
				NewAccount(context, form);
				return;
			case "/api/events":
				events.Add(form);
				Console.WriteLine("event " + Field(form, "event_type") + " user " + Field(form, "user_id") + " " + Field(form, "event_properties"));
				Send(context, 200, "{}");
				return;
			case "/api/racepaths/":
				racePaths.Add(form);
				Console.WriteLine("racepath level " + Field(form, "LevelId") + " user " + Field(form, "user_id") + " time " + Field(form, "TotalRaceTime") + " laps " + Field(form, "RaceLapTimes"));
				Send(context, 200, "{}");
				return;
			}
		} else if (path.StartsWith("/api/racerecords/")) {
			Dictionary<string, object> records = new Dictionary<string, object>();
			foreach (var best in Runs(path.Substring("/api/racerecords/".Length)).GroupBy(r => Field(r, "user_id")).Select(g => g.OrderBy(Time).First())) {
				records[Field(best, "user_id")] = new Dictionary<string, object> {
					{ "username", UsernameOf(best) },
					{ "laps", Field(best, "RaceLapTimes").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(s => double.Parse(s, CultureInfo.InvariantCulture)) } };
			}
			Send(context, 200, Json(records));
			return;
		} else if (path.StartsWith("/api/racepaths/")) {
			Dictionary<string, string> best = Runs(path.Substring("/api/racepaths/".Length)).OrderBy(Time).FirstOrDefault();
			if (best == null) {
				Send(context, 404, Error("No race path for this level"));
				return;
			}
			// player_paths is the user id, the '.'-separated path and a closing '.'
			string playerPaths = Field(best, "player_paths");
			Send(context, 200, Json(new Dictionary<string, object> {
				{ "username", UsernameOf(best) }, { "totalTime", Time(best) },
				{ "path", playerPaths.Substring(playerPaths.IndexOf('.') + 1).TrimEnd('.') } }));
			return;
		} else if (path.StartsWith("/leveldata/")) {
			string file = Path.Combine(levelsFolder, Path.GetFileName(path));
			if (path.StartsWith("/leveldata/levelmenu-") && !File.Exists(file) && !File.Exists(file + ".txt")) {
				// the online level index: the levels of the levels folder
				file = Path.Combine(levelsFolder, "levelmenu-offline.json");
			}
			SendFile(context, File.Exists(file) ? file : file + ".txt");
			return;
		} else if (path.StartsWith("/game/") || path == "/version.json") {
			SendFile(context, Path.Combine(dataFolder, path.Substring(1)));
			return;
		}
		Send(context, 404, Error("Not found"));
	}

	static void Authenticate(HttpListenerContext context, Dictionary<string, string> form) {
		string username = Field(form, "username");
		string password = Field(form, "password");
		Account account;
		if (Field(form, "type") == "rememberMe") {
			// username is the device id, password the remember-me token
			account = accounts.FirstOrDefault(a => a.rememberMe.TryGetValue(username, out string token) && token == password);
			if (account == null) {
				Send(context, 401, Error("Please log in with your password"));
				return;
			}
			Send(context, 200, LoginAnswer(account, username));
			return;
		}
		account = Find(username);
		if (account == null) {
			Send(context, 401, Error("No account with that username or email"));
		} else if (account.password == null || account.password != Hash(password)) {
			Send(context, 401, Error("Wrong password"));
		} else {
			account.rememberMe[Field(form, "device_id")] = NewToken();
			Save();
			Send(context, 200, LoginAnswer(account, Field(form, "device_id")));
		}
	}

	static void NewAccount(HttpListenerContext context, Dictionary<string, string> form) {
		string username = Field(form, "username");
		string email = Field(form, "email");
		if (Find(username) != null || Find(email) != null) {
			Send(context, 409, Error("Username or email already taken"));
		} else {
			Account account = new Account { userId = "u" + (accounts.Count + 1), username = username, email = email };
			account.rememberMe[Field(form, "device_id")] = NewToken();
			accounts.Add(account);
			Save();
			Console.WriteLine("new account " + account.userId + " " + username + " " + email);
			Send(context, 200, LoginAnswer(account, Field(form, "device_id")));
		}
	}

	static string LoginAnswer(Account account, string deviceId) {
		return Json(new Dictionary<string, object> {
			{ "access_token", NewToken() }, { "id_token", NewToken() }, { "userId", account.userId },
			{ "username", account.username }, { "expiresInMinutes", 24 * 60 }, { "remember_me_token", account.rememberMe[deviceId] } });
	}

	static Account Find(string usernameOrEmail) {
		return accounts.FirstOrDefault(a => a.username.Equals(usernameOrEmail, StringComparison.OrdinalIgnoreCase)
			|| a.email.Equals(usernameOrEmail, StringComparison.OrdinalIgnoreCase));
	}

	// The race paths posted for a level.
	static IEnumerable<Dictionary<string, string>> Runs(string levelId) {
		return racePaths.Where(r => Field(r, "LevelId") == levelId);
	}

	static double Time(Dictionary<string, string> run) {
		return double.Parse(Field(run, "TotalRaceTime"), CultureInfo.InvariantCulture);
	}

	// The account's name, or the posted user id for a player without an account.
	static string UsernameOf(Dictionary<string, string> run) {
		Account account = accounts.FirstOrDefault(a => a.userId == Field(run, "user_id"));
		return account != null ? account.username : Field(run, "user_id");
	}

	static void Save() {
		File.WriteAllText(AccountsFile(), JsonSerializer.Serialize(new Dictionary<string, object> { { "comment", comment }, { "accounts", accounts } }, Options));
	}

	public static string Hash(string password) {
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))).ToLowerInvariant();
	}

	static string NewToken() {
		return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
	}

	static string Field(Dictionary<string, string> form, string key) {
		return form.TryGetValue(key, out string value) ? value : "";
	}

	static Dictionary<string, string> ReadForm(HttpListenerRequest request) {
		Dictionary<string, string> form = new Dictionary<string, string>();
		string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
		foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries)) {
			string[] kv = pair.Split('=', 2);
			form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "";
		}
		return form;
	}

	static string Json(object value) {
		return JsonSerializer.Serialize(value);
	}

	// The body CallServer reads on an error: [{"msg": ...}]
	static string Error(string message) {
		return Json(new[] { new Dictionary<string, string> { { "msg", message } } });
	}

	static void SendFile(HttpListenerContext context, string file) {
		if (!File.Exists(file)) {
			Send(context, 404, Error("Not found"));
			return;
		}
		Send(context, 200, File.ReadAllBytes(file));
	}

	static void Send(HttpListenerContext context, int status, string json) {
		Send(context, status, Encoding.UTF8.GetBytes(json));
	}

	static void Send(HttpListenerContext context, int status, byte[] body) {
		context.Response.StatusCode = status;
		context.Response.ContentLength64 = body.Length;
		context.Response.OutputStream.Write(body, 0, body.Length);
		context.Response.Close();
	}
}
