// Stand-in for UnityEngine.EventSystems' UIBehaviour and IPointerClickHandler (Unity UI, not rebuilt): the base of the UI
// components (a MonoBehaviour) and the click handler interface.
namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {}

	public interface IPointerClickHandler {
		void OnPointerClick(PointerEventData eventData);
	}
}
