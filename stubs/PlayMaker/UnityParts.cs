// Stand-in for UnityEngine's Rigidbody, Animation, AnimationState and AnimationClip (engine physics/animation modules,
// not rebuilt): they keep their state (sleeping, clips by name, mixing transforms); nothing is simulated.
using System.Collections.Generic;

namespace UnityEngine {
	public class Rigidbody : Component {
		bool sleeping = true;
		public void WakeUp() { sleeping = false; }
		public void Sleep() { sleeping = true; }
		public bool IsSleeping() { return sleeping; }
	}

	public class AnimationClip : Object {}

	public class Animation : Behaviour {
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(); }
		// Null when no clip of that name was added, as in Unity.
		public AnimationState this[string name] { get { return states.TryGetValue(name, out var s) ? s : null; } }
	}

	public class AnimationState {
		public readonly List<(Transform mix, bool recursive)> MixingTransforms = new List<(Transform, bool)>();
		public void AddMixingTransform(Transform mix, bool recursive) { MixingTransforms.Add((mix, recursive)); }
	}
}
