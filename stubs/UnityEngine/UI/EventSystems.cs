// Stand-in for UnityEngine.EventSystems' IDragHandler and PointerEventData (Unity UI module, not rebuilt): a drag handler and the event's delta.
namespace UnityEngine.EventSystems {
	public interface IDragHandler {
		void OnDrag(PointerEventData eventData);
	}

	public class PointerEventData {
		public Vector2 delta { get; set; }
	}
}
