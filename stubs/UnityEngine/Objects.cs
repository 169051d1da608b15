// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour), Instantiate, coroutine handles, Camera, Canvas, TextMesh and the attributes the scripts use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object {
		string objectName;
		internal bool destroyed;

		public string name {
			get { Component c = this as Component; return c != null ? c.gameObject.name : objectName; }
			set { Component c = this as Component; if (c != null) c.gameObject.name = value; else objectName = value; }
		}

		// As Unity: a destroyed object equals null.
		public static bool operator ==(Object a, Object b) {
			bool liveA = (object)a != null && !a.destroyed, liveB = (object)b != null && !b.destroyed;
			return liveA || liveB ? (object)a == (object)b : true;
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object obj) { EngineHost.destroyQueue.Add(obj); }

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? ((Component)target).gameObject;
			go.transform.root.gameObject.keep = true;
		}

		/// <summary>
		/// An undefined tag gives an empty array here, unlike Unity's FindGameObjectsWithTag, which
		/// throws a UnityException for a tag that is not defined.
		/// </summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, false, default(Vector3), default(Quaternion)); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, true, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Clone(original, true, position, rotation); }

		// Copies the GameObject (of a component: its GameObject) with children and components; references that point
		// inside the original are pointed at the copy's parts. The copy is a live scene root.
		static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation) {
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, null, map);
			copy.name = source.name + "(Clone)";
			if (place) {
				copy.transform.position = position;
				copy.transform.rotation = rotation;
			}
			foreach (KeyValuePair<Object, Object> pair in map) {
				if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
			}
			EngineHost.Wake(copy, EngineHost.Collect<MonoBehaviour>(copy));
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map) {
			GameObject copy = new GameObject(source.name);
			if (source.transform is RectTransform) copy.AddComponent<RectTransform>();
			copy.tag = source.tag;
			copy.activeSelf = source.activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null) copy.transform.SetParent(parent, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components) {
				if (c is Transform) continue;
				Component n = copy.Add(c.GetType());
				map[c] = n;
				if (c is Behaviour) ((Behaviour)n).isEnabled = ((Behaviour)c).isEnabled;
			}
			foreach (Transform child in source.transform.children) CopyTree(child.gameObject, copy.transform, map);
			return copy;
		}

		// The fields Unity serializes: of engine components all their state, of scripts the public and
		// [SerializeField] ones. Values, strings and objects are copied, lists and arrays as new collections.
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType) {
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || !(engine || f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
					object v = f.GetValue(from);
					if (v is Array) {
						// Arrays and lists get new containers, but only the engine objects in them
						// are remapped, so elements of plain class types stay shared with the
						// original; Unity gives the copy its own instances of [Serializable]
						// elements.
						Array a = (Array)((Array)v).Clone();
						for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
						v = a;
					} else if (v is IList && v.GetType().IsGenericType) {
						IList list = (IList)Activator.CreateInstance(v.GetType());
						foreach (object e in (IList)v) list.Add(Remap(e, map));
						v = list;
					} else if (v is Object) {
						v = Remap(v, map);
					} else if (v != null && !(v is string) && !v.GetType().IsValueType) {
						// Fields holding objects of other classes keep the copy's own initial
						// value in this stub, whereas Unity deep-copies fields of [Serializable]
						// classes into the clone.
						continue;
					}
					f.SetValue(to, v);
				}
			}
		}

		static object Remap(object v, Dictionary<Object, Object> map) {
			Object o = v as Object, m;
			return (object)o != null && map.TryGetValue(o, out m) ? m : v;
		}
	}

	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		internal bool isPrefab, keep;
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") {
		}

		public GameObject(string name, params Type[] components) {
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			this.components.Add(transform);
			EngineHost.roots.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get; internal set; }
		public bool activeSelf { get; internal set; } = true;
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool live { get { return !destroyed && !transform.root.gameObject.isPrefab; } }

		public void SetActive(bool value) {
			if (activeSelf == value) return;
			List<MonoBehaviour> before = activeInHierarchy ? EngineHost.Collect<MonoBehaviour>(this) : null;
			activeSelf = value;
			if (before == null) {
				EngineHost.Wake(this, EngineHost.Collect<MonoBehaviour>(this));
				return;
			}
			foreach (MonoBehaviour b in before) {
				EngineHost.Disable(b);
				EngineHost.StopCoroutines(b);
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type) {
			Component c = Add(type);
			if (c is MonoBehaviour) EngineHost.Wake(this, new List<MonoBehaviour> { (MonoBehaviour)c });
			return c;
		}

		internal Component Add(Type type) {
			if (type == typeof(RectTransform)) {
				if (!(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
				return transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T) return (T)(object)c;
			}
			return default(T);
		}

		/// <summary>
		/// Inactive objects are searched here too, unlike Unity, whose GetComponentInParent by
		/// default only returns components on active GameObjects.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (Transform t = transform; t != null; t = t.parent) {
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		// As Unity: depth first, only on active objects.
		public T[] GetComponentsInChildren<T>() { return EngineHost.Collect<T>(this).ToArray(); }

		// To every script on this object, public or private method; not to inactive objects or prefabs.
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			if (!live || !activeInHierarchy) return;
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour && EngineHost.Send(c, methodName, value)) received = true;
			}
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// A name with '/' is compared here as a whole name, unlike Unity's GameObject.Find, which
		/// reads it as a path down the hierarchy.
		/// </summary>
		public static GameObject Find(string name) {
			return EngineHost.Collect<Transform>(null).ConvertAll(t => t.gameObject).Find(go => go.name == name);
		}

		/// <summary>
		/// An undefined tag gives an empty array in this stub, unlike Unity, which throws a
		/// UnityException for a tag that is not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) {
			return EngineHost.Collect<Transform>(null).ConvertAll(t => t.gameObject).FindAll(go => go.tag == tag).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
	}

	public class Transform : Component {
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1, 1, 1);

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public int GetSiblingIndex() { return parentTransform == null ? EngineHost.roots.IndexOf(gameObject) : parentTransform.children.IndexOf(this); }
		internal Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position {
			get { return parentTransform == null ? localPosition : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition); }
			set { localPosition = parentTransform == null ? value : Divide(Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), parentTransform.lossyScale); }
		}

		public Quaternion rotation {
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}

		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays) {
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this); else EngineHost.roots.Remove(gameObject);
			parentTransform = p;
			if (p != null) p.children.Add(this); else EngineHost.roots.Add(gameObject);
			if (!worldPositionStays) return;
			position = pos;
			rotation = rot;
			localScale = p == null ? scale : Divide(scale, p.lossyScale);
		}

		public Transform Find(string path) {
			Transform t = this;
			foreach (string part in path.Split('/')) {
				t = t.children.Find(c => c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}

		// A RectTransform added to an object takes the place of its Transform, as in Unity.
		internal void ReplaceWith(Transform r) {
			r.gameObject = gameObject;
			r.localPosition = localPosition;
			r.localRotation = localRotation;
			r.localScale = localScale;
			r.parentTransform = parentTransform;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(this)] = r;
			r.children = children;
			foreach (Transform c in children) c.parentTransform = r;
			gameObject.components[0] = r;
			gameObject.transform = r;
		}

		static Vector3 Divide(Vector3 a, Vector3 b) {
			return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
		}
	}

	public class RectTransform : Transform {
		public enum Axis { Horizontal, Vertical }

		public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), sizeDelta = new Vector2(100, 100);

		/// <summary>
		/// Sets sizeDelta to the size directly, which matches Unity only when the two anchors on
		/// that axis coincide, as they do by default; Unity subtracts the anchors' span in the
		/// parent's size.
		/// </summary>
		public void SetSizeWithCurrentAnchors(Axis axis, float size) {
			if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size;
		}
	}

	public class Behaviour : Component {
		internal bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				MonoBehaviour b = this as MonoBehaviour;
				if (b == null) return;
				if (value) EngineHost.Wake(gameObject, new List<MonoBehaviour> { b }); else EngineHost.Disable(b);
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, enableSent;

		/// <summary>
		/// There is no activity check here, unlike Unity, which logs an error and starts nothing
		/// when the object is inactive.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine) {
			Coroutine c = new Coroutine { owner = this, routine = routine };
			EngineHost.coroutines.Add(c);
			c.Step();
			return c;
		}
	}

	// A running coroutine: resumed by the frame loop once what it yielded is over.
	public sealed class Coroutine {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object current;
		internal int frame;
		internal double wake;
		internal bool done;

		internal bool Ready() {
			if (Time.frameCount <= frame) return false;
			if (current is WaitForSeconds) return Time.now >= wake - 1e-6;
			if (current is Coroutine) return ((Coroutine)current).done;
			// Anything else, a yielded IEnumerator included, resumes on the next frame, unlike
			// Unity, which runs a yielded IEnumerator as a nested coroutine and waits for it to
			// finish.
			return true;
		}

		internal void Step() {
			try {
				if (!routine.MoveNext()) {
					done = true;
					return;
				}
			} catch (Exception e) {
				done = true;
				Debug.LogError(e.ToString());
				return;
			}
			current = routine.Current;
			frame = Time.frameCount;
			if (current is WaitForSeconds) wake = Time.now + ((WaitForSeconds)current).seconds;
		}
	}

	public sealed class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Orthographic, unrotated, as the game's cameras are.
	public class Camera : Behaviour {
		public Rect rect = new Rect(0, 0, 1, 1);
		public float orthographicSize = 5;
		public float farClipPlane = 1000;

		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height); } }

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Rect r = pixelRect;
			Vector3 c = transform.position;
			float h = 2 * orthographicSize, w = h * r.width / r.height;
			return new Vector3((p.x - c.x) / w + 0.5f, (p.y - c.y) / h + 0.5f, p.z - c.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 v) {
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}
	}

	public class Canvas : Behaviour {
		public Camera worldCamera;
	}

	public class TextMesh : Component {
		public string text;
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RPC : Attribute {
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {
	}
}
