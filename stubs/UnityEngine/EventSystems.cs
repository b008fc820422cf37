// Stand-in for UnityEngine.EventSystems' UIBehaviour and IPointerClickHandler (Unity UI, not rebuilt): the base of the UI
// components, a MonoBehaviour with Unity's overridable lifecycle methods (empty here), and the click handler interface.
namespace UnityEngine.EventSystems {
	public abstract class UIBehaviour : MonoBehaviour {
		protected virtual void Awake() {}
		protected virtual void OnEnable() {}
		protected virtual void Start() {}
		protected virtual void OnDisable() {}
		protected virtual void OnDestroy() {}
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public interface IPointerClickHandler {
		void OnPointerClick(PointerEventData eventData);
	}
}
