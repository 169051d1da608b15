// Stand-in for the Unity engine: runtime services (Time, Screen, Input, Application, SystemInfo, PlayerPrefs,
// Debug, Resources, TextAsset, Texture2D) and SceneManager. Settings come from environment variables.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StbImageSharp;

namespace UnityEngine {
	// Game time: every frame is one fixed step of 0.02 s, so runs repeat.
	public static class Time {
		internal static double now;

		public static int frameCount { get; internal set; }
		public static float time { get { return (float)now; } }
		public static float deltaTime { get { return 0.02f; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
	}

	public enum ScreenOrientation { Portrait = 1, AutoRotation = 5 }

	public static class Screen {
		public static int width = 1280, height = 720;
		public static bool fullScreen;
		public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;
		public static ScreenOrientation orientation = ScreenOrientation.AutoRotation;

		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
		public static Resolution[] resolutions { get { return new Resolution[] { currentResolution }; } }

		public static void SetResolution(int w, int h, bool full) {
			width = w;
			height = h;
			fullScreen = full;
		}
	}

	public enum KeyCode { None = 0, Tab = 9, Return = 13, Escape = 27, Space = 32 }

	public class Gyroscope {
		public bool enabled;
		public Vector3 gravity { get; internal set; } // the device's tilt, set by the host
	}

	// Set by the host (EngineHost.PressKey, PressButton, SetAxis); "down" and "up" last one frame.
	public static class Input {
		internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static HashSet<string> buttonsDown = new HashSet<string>();
		internal static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Gyroscope gyroscope = new Gyroscope();

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool GetButtonDown(string name) { return buttonsDown.Contains(name); }
		public static bool anyKeyDown { get { return down.Count > 0 || buttonsDown.Count > 0; } }
		public static Gyroscope gyro { get { return gyroscope; } }

		public static float GetAxis(string name) {
			float v;
			return axes.TryGetValue(name, out v) ? v : 0;
		}

		internal static void EndFrame() {
			down.Clear();
			up.Clear();
			buttonsDown.Clear();
		}

		internal static void Clear() {
			EndFrame();
			held.Clear();
			axes.Clear();
			gyroscope.enabled = false;
		}
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, tvOS = 31 }

	public static class Application {
		// Tests may set this; otherwise UNITY_PLATFORM (a RuntimePlatform name), default LinuxPlayer.
		public static RuntimePlatform? platformOverride;

		public static RuntimePlatform platform {
			get {
				if (platformOverride.HasValue) return platformOverride.Value;
				string s = Environment.GetEnvironmentVariable("UNITY_PLATFORM");
				return string.IsNullOrEmpty(s) ? RuntimePlatform.LinuxPlayer : (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), s);
			}
		}

		public static void OpenURL(string url) { EngineHost.output(url); }

		public static void Quit() { EngineHost.quitRequested = true; }
	}

	public static class SystemInfo {
		public static string deviceModel { get { return "PC"; } }
		public static string operatingSystem { get { return System.Runtime.InteropServices.RuntimeInformation.OSDescription; } }
	}

	// Kept in one JSON file: UNITY_PLAYERPREFS or PlayerPrefs.path, default ./playerprefs.json. Read when first
	// needed; setting path drops what is held in memory, so the next read comes from that file.
	public static class PlayerPrefs {
		class Store {
			public Dictionary<string, string> strings = new Dictionary<string, string>();
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
		}

		static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		static string file;
		static Store store;

		public static string path {
			get { return file ?? Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "playerprefs.json"; }
			set { file = value; store = null; }
		}

		static Store Data {
			get {
				if (store == null) store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path), options) : new Store();
				return store;
			}
		}

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { string v; return Data.strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static int GetInt(string key, int defaultValue = 0) { int v; return Data.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0) { float v; return Data.floats.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; }
		public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; }
		public static void SetFloat(string key, float value) { Remove(key); Data.floats[key] = value; }
		public static bool HasKey(string key) { return Data.strings.ContainsKey(key) || Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key); }
		public static void DeleteAll() { store = new Store(); }
		public static void Save() { File.WriteAllText(path, JsonSerializer.Serialize(Data, options)); }

		static void Remove(string key) {
			Data.strings.Remove(key);
			Data.ints.Remove(key);
			Data.floats.Remove(key);
		}
	}

	public static class Debug {
		public static void Log(object message) { EngineHost.output("" + message); }
		public static void LogWarning(object message) { EngineHost.output("Warning: " + message); }
		public static void LogError(object message) { EngineHost.output("Error: " + message); }
	}

	// Unity's Resources folder: UNITY_RESOURCES, default ./Resources. An asset's path is its file's path less the
	// last extension; .png files load as Texture2D, others as TextAsset.
	public static class Resources {
		public static Object Load(string path) {
			string dir = Path.Combine(Environment.GetEnvironmentVariable("UNITY_RESOURCES") ?? "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(dir)) return null;
			string name = Path.GetFileName(path);
			foreach (string f in Directory.GetFiles(dir)) {
				if (Path.GetFileNameWithoutExtension(f) != name) continue;
				Object asset = Path.GetExtension(f).ToLowerInvariant() == ".png" ? Texture2D.Decode(File.ReadAllBytes(f)) : new TextAsset { text = File.ReadAllText(f) };
				asset.name = name;
				return asset;
			}
			return null;
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public class TextAsset : Object {
		public string text { get; internal set; }
	}

	public class Texture : Object {
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	// Pixels in Unity's order: rows from the bottom.
	public class Texture2D : Texture {
		static Texture2D black;
		Color[] pixels;

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public static Texture2D blackTexture { get { return black ?? (black = new Texture2D(4, 4)); } }

		public Color[] GetPixels() { return (Color[])pixels.Clone(); }
		public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
		public void Apply() { }

		public bool LoadImage(byte[] data) {
			Texture2D t = Decode(data);
			if (t == null) return false;
			width = t.width;
			height = t.height;
			pixels = t.pixels;
			return true;
		}

		// PNG/JPG bytes to a texture; null if they are not an image.
		internal static Texture2D Decode(byte[] data) {
			ImageResult img;
			try {
				img = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
			} catch (Exception) {
				return null;
			}
			Texture2D t = new Texture2D(img.Width, img.Height);
			for (int y = 0; y < img.Height; y++) {
				for (int x = 0; x < img.Width; x++) {
					int i = ((img.Height - 1 - y) * img.Width + x) * 4;
					t.pixels[y * img.Width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
				}
			}
			return t;
		}
	}

	public class AsyncOperation {
		public bool isDone { get; internal set; }
	}
}

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single }

	// Loads take effect at the end of the frame, through the builder the host registered for the name.
	public static class SceneManager {
		public static void LoadScene(string sceneName) { EngineHost.RequestScene(sceneName); }
		public static void LoadScene(string sceneName, LoadSceneMode mode) { EngineHost.RequestScene(sceneName); }
		public static AsyncOperation LoadSceneAsync(string sceneName) { return EngineHost.RequestScene(sceneName); }
	}
}

// The scripts import UnityEngine.Networking but use nothing from it; a namespace exists only with a type in it.
namespace UnityEngine.Networking {
	static class NamespaceInUse {
	}
}
