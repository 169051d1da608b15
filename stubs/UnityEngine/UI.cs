// Stand-in for Unity's UnityEngine.UI controls: they hold their values and raise their events; nothing is drawn.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = "";
		public int fontSize = 14;
	}

	public class Image : Graphic {
	}

	public class RawImage : Graphic {
		public Texture texture;
		public Rect uvRect = new Rect(0, 0, 1, 1);
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;

		// Automatic navigation, as Unity's: the interactable control whose position lies best below this one.
		public Selectable FindSelectableOnDown() {
			Vector3 here = transform.position;
			Selectable best = null;
			float bestScore = 0;
			foreach (Selectable s in EngineHost.LiveComponents<Selectable>()) {
				if (s == this || !s.interactable || !s.enabled) {
					continue;
				}
				float dx = s.transform.position.x - here.x, dy = s.transform.position.y - here.y;
				float score = -dy / (dx * dx + dy * dy);
				if (dy < 0 && score > bestScore) {
					best = s;
					bestScore = score;
				}
			}
			return best;
		}
	}

	public class Button : Selectable {
		public class ButtonClickedEvent : UnityEvent {
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> {
		}

		public float minValue = 0;
		public float maxValue = 1;
		public SliderEvent onValueChanged = new SliderEvent();
		float current;

		// Clamped to minValue..maxValue; onValueChanged is raised when the value changes.
		public float value {
			get { return current; }
			set {
				float v = Mathf.Clamp(value, minValue, maxValue);
				if (v != current) {
					current = v;
					onValueChanged.Invoke(v);
				}
			}
		}

		public float normalizedValue {
			get { return maxValue == minValue ? 0 : (current - minValue) / (maxValue - minValue); }
			set { this.value = Mathf.Lerp(minValue, maxValue, value); }
		}
	}

	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> {
		}

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on = true;

		// onValueChanged is raised when the value changes.
		public bool isOn {
			get { return on; }
			set {
				if (value != on) {
					on = value;
					onValueChanged.Invoke(value);
				}
			}
		}
	}

	public class InputField : Selectable {
		public string text = "";
		public Graphic placeholder;

		// Unity opens the on-screen keyboard here; there is none.
		public void OnPointerClick(PointerEventData eventData) {
		}
	}
}
