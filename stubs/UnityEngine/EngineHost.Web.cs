// Stand-in for the Unity engine: the host setting that points every WWW URL at one base URL.
namespace UnityEngine {
	public static partial class EngineHost {
		// e.g. "http://127.0.0.1:5080": replaces scheme and host of every WWW URL; null leaves URLs as written.
		public static string wwwBase = System.Environment.GetEnvironmentVariable("UNITY_WWW_BASE");
	}
}
