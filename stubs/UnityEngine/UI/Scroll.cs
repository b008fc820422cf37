// Stand-in for UnityEngine.UI's ScrollRect and RectMask2D (Unity UI, not rebuilt): they keep their state.
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class ScrollRect : UIBehaviour {
		public float verticalNormalizedPosition { get; set; }
	}

	public class RectMask2D : UIBehaviour {}
}
