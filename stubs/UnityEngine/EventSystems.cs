// Stand-in for Unity's UnityEngine.EventSystems: the selection and the input-module components, holding values only.
namespace UnityEngine.EventSystems {
	public class EventSystem : MonoBehaviour {
		public GameObject currentSelectedGameObject { get; private set; }

		/// <summary>
		/// This only stores the selection and ignores the event data. Unity also sends deselect and
		/// select events.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) {
			currentSelectedGameObject = selected;
		}
	}

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) {
		}
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {
		}
	}

	public interface IPointerEnterHandler {
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler {
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerUpHandler {
		void OnPointerUp(PointerEventData eventData);
	}

	public class StandaloneInputModule : MonoBehaviour {
	}

	public class TouchInputModule : MonoBehaviour {
		public bool forceModuleActive;
	}
}
