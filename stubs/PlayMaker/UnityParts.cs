// Stand-in for UnityEngine's Rigidbody, Animation and AnimationState (engine physics/animation modules, not rebuilt): only what the PlayMaker actions call; nothing is simulated.
namespace UnityEngine {
	public class Rigidbody : Component {
		public void WakeUp() {}
	}

	public class Animation : Behaviour {
		public AnimationState this[string name] { get { return null; } } // no clips are loaded here
	}

	public class AnimationState {
		public void AddMixingTransform(Transform mix, bool recursive) {}
	}
}
