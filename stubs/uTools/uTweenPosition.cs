// Stand-in for uTools' uTweenPosition (uTools asset, not rebuilt): moves a transform's localPosition from one point to another over a duration on the engine clock.
using UnityEngine;
using DG.Tweening;

namespace uTools {
	public class uTweenPosition : MonoBehaviour {
		public static uTweenPosition Begin(GameObject go, Vector3 from, Vector3 to, float duration) {
			uTweenPosition comp = go.GetComponent<uTweenPosition>();
			if (comp == null) comp = go.AddComponent<uTweenPosition>();
			Transform t = go.transform;
			DOTween.Kill(comp);
			t.localPosition = from;
			DOTween.Add(comp, duration, () => k => t.localPosition = from + (to - from) * k).SetEase(Ease.Linear);
			return comp;
		}
	}
}
