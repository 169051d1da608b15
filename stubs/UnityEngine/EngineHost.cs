// Stand-in for the Unity engine: the host's side of it. Scenes are built by builders the host registers;
// the host drives the frame loop; Unity messages are sent by name here and coroutines resumed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static partial class EngineHost {
		public static bool quitRequested;
		public static string sceneName;
		public static Action<string> output = Console.WriteLine;

		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string pendingScene;
		static AsyncOperation pendingOperation;
		static bool building, quitSent;

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static GameObject Prefab(string name) {
			GameObject go = new GameObject(name);
			roots.Remove(go);
			go.isPrefab = true;
			return go;
		}

		public static void Reset() {
			foreach (GameObject go in roots.ToArray()) Kill(go, false);
			destroyQueue.Clear();
			coroutines.Clear();
			scenes.Clear();
			pendingScene = null;
			pendingOperation = null;
			sceneName = null;
			quitRequested = quitSent = building = false;
			Input.Clear();
			Time.frameCount = 0;
			Time.now = 0;
			Screen.width = 1280;
			Screen.height = 720;
			Random.source = new System.Random(1);
		}

		public static void Start(string firstScene) { Load(firstScene); }

		public static void Frame() {
			Time.frameCount++;
			// Time advances a fixed 0.02 s per frame, and FixedUpdate runs exactly once per frame.
			// Unity ties time to real elapsed time and may run FixedUpdate zero or several times
			// in a frame.
			Time.now = Time.frameCount * 0.02;
			StartNew();
			Pass("FixedUpdate");
			Physics2D.Step(Time.fixedDeltaTime);
			StartNew();
			Pass("Update");
			foreach (Coroutine c in coroutines.ToArray()) {
				if (!c.done && c.Ready()) c.Step();
			}
			coroutines.RemoveAll(c => c.done);
			Pass("LateUpdate");
			Pass("OnGUI");
			while (destroyQueue.Count > 0) {
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				DestroyNow(o);
			}
			if (quitRequested && !quitSent) {
				quitSent = true;
				foreach (MonoBehaviour b in Collect<MonoBehaviour>(null)) {
					if (b.awoken) Send(b, "OnApplicationQuit");
				}
				PlayerPrefs.Save();
			}
			if (pendingScene != null) {
				string name = pendingScene;
				pendingScene = null;
				Load(name);
			}
			Input.EndFrame();
		}

		public static void Frames(int n) {
			for (int i = 0; i < n; i++) Frame();
		}

		public static void PressKey(KeyCode k) { Input.down.Add(k); Input.held.Add(k); }
		public static void ReleaseKey(KeyCode k) { Input.up.Add(k); Input.held.Remove(k); }
		public static void PressButton(string name) { Input.buttonsDown.Add(name); }
		public static void SetAxis(string name, float v) { Input.axes[name] = v; }
		public static void SetTilt(Vector3 gravity) { Input.gyro.gravity = gravity; }
		public static void SendMessageTo(GameObject go, string method) { go.SendMessage(method, null, SendMessageOptions.DontRequireReceiver); }
		public static List<GameObject> Roots() { return new List<GameObject>(roots); }

		// Components on active scene objects, enabled or not, in hierarchy order.
		internal static List<T> LiveComponents<T>() where T : Component { return Collect<T>(null); }

		internal static List<T> Collect<T>(GameObject go) {
			List<T> list = new List<T>();
			if (go != null) Gather(go, list);
			else foreach (GameObject r in roots.ToArray()) Gather(r, list);
			return list;
		}

		static void Gather<T>(GameObject go, List<T> list) {
			if (!go.activeSelf) return;
			foreach (Component c in go.components) {
				if (c is T) list.Add((T)(object)c);
			}
			foreach (Transform child in go.transform.children) Gather(child.gameObject, list);
		}

		internal static AsyncOperation RequestScene(string name) {
			pendingScene = name;
			pendingOperation = new AsyncOperation();
			return pendingOperation;
		}

		static void Load(string name) {
			AsyncOperation operation = pendingOperation;
			pendingOperation = null;
			Action build;
			if (!scenes.TryGetValue(name, out build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded: no builder registered");
				return;
			}
			foreach (GameObject go in roots.ToArray()) {
				if (!go.keep) Kill(go, true);
			}
			sceneName = name;
			building = true;
			try {
				build();
			} finally {
				building = false;
			}
			foreach (GameObject go in roots.ToArray()) Wake(go, Collect<MonoBehaviour>(go));
			if (operation != null) operation.isDone = true;
		}

		// Awake (once) and OnEnable, as an object becomes live and active; not while a builder runs, not for prefabs.
		internal static void Wake(GameObject go, List<MonoBehaviour> list) {
			if (building || !go.live || !go.activeInHierarchy) return;
			foreach (MonoBehaviour b in list) {
				if (b.destroyed) continue;
				if (!b.awoken) {
					b.awoken = true;
					Send(b, "Awake");
				}
				if (b.enabled && !b.enableSent && b.gameObject.activeInHierarchy) {
					b.enableSent = true;
					Send(b, "OnEnable");
				}
			}
		}

		internal static void Disable(MonoBehaviour b) {
			if (!b.enableSent) return;
			b.enableSent = false;
			Send(b, "OnDisable");
		}

		internal static void StopCoroutines(MonoBehaviour b) {
			foreach (Coroutine c in coroutines) {
				if (c.owner == (object)b) c.done = true;
			}
		}

		static void StartNew() {
			foreach (MonoBehaviour b in Collect<MonoBehaviour>(null)) {
				if (b.awoken && !b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) {
					b.started = true;
					Send(b, "Start");
				}
			}
		}

		static void Pass(string message) {
			foreach (MonoBehaviour b in Collect<MonoBehaviour>(null)) {
				if (b.started && b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, message);
			}
		}

		static void DestroyNow(Object o) {
			if (o.destroyed) return;
			GameObject go = o as GameObject;
			if (go != null) {
				Kill(go, true);
				return;
			}
			Finish((Component)o, true);
			((Component)o).gameObject.components.Remove((Component)o);
		}

		static void Kill(GameObject go, bool messages) {
			Transform parent = go.transform.parent;
			if (parent != null) parent.children.Remove(go.transform); else roots.Remove(go);
			Bury(go, messages);
		}

		static void Bury(GameObject go, bool messages) {
			foreach (Component c in go.components.ToArray()) Finish(c, messages);
			go.destroyed = true;
			foreach (Transform child in go.transform.children.ToArray()) Bury(child.gameObject, messages);
		}

		static void Finish(Component c, bool messages) {
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && messages) {
				Disable(b);
				if (b.awoken) Send(b, "OnDestroy");
			}
			if (b != null) StopCoroutines(b);
			c.destroyed = true;
		}

		// Calls the message on the most derived declaration, public or private; an IEnumerator result runs as a
		// coroutine. As Unity, an exception in a script is logged and the frame goes on.
		internal static bool Send(Component c, string message, object arg = null) {
			MethodInfo m = Method(c.GetType(), message);
			if (m == null) return false;
			try {
				object result = m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
				if (result is IEnumerator) ((MonoBehaviour)c).StartCoroutine((IEnumerator)result);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.ToString());
			}
			return true;
		}

		static MethodInfo Method(Type type, string name) {
			MethodInfo m;
			if (methods.TryGetValue((type, name), out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				m = Array.Find(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), x => x.Name == name);
			}
			methods[(type, name)] = m;
			return m;
		}
	}
}
