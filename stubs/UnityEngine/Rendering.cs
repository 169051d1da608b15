// Stand-in for Unity's renderers, materials, line renderer, audio and immediate-mode GUI: they hold their values;
// nothing is drawn or played.
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		Dictionary<string, Color> colors = new Dictionary<string, Color>();
		internal Renderer owner;

		internal Material() {
		}

		public Material(Material source) {
			color = source.color;
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public Color GetColor(string name) {
			Color c;
			return colors.TryGetValue(name, out c) ? c : color;
		}

		public void SetColor(string name, Color value) {
			// Even for "_Color" this leaves color as it was. In Unity, color and "_Color" are one
			// value.
			colors[name] = value;
		}
	}

	public class Renderer : Component {
		Material instance;

		// As Unity: each renderer gets its own copy of the material on first use (a clone too).
		public Material material {
			get {
				if (instance == null || instance.owner != this) {
					instance = instance == null ? new Material() : new Material(instance);
					instance.owner = this;
				}
				return instance;
			}
			set { instance = value; }
		}
	}

	public class LineRenderer : Renderer {
		Vector3[] positions = new Vector3[0];
		public Gradient colorGradient;

		public int positionCount {
			get { return positions.Length; }
			set { System.Array.Resize(ref positions, value); }
		}

		public void SetPosition(int index, Vector3 position) { positions[index] = position; }

		public Vector3 GetPosition(int index) { return positions[index]; }
	}

	public class AudioClip : Object {
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1;

		public void Play() {
		}
	}

	public static class GUI {
		public static void DrawTexture(Rect position, Texture image) {
		}
	}
}
