// Stand-in for UnityEngine.Events (engine, not rebuilt): UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

	public abstract class UnityEventBase {
		List<Delegate> calls = new List<Delegate>();
		protected void Add(Delegate call) { if (call != null) calls.Add(call); }
		protected void Remove(Delegate call) { calls.Remove(call); }
		protected Delegate[] Calls { get { return calls.ToArray(); } }
		public void RemoveAllListeners() { calls.Clear(); }

		// For Instantiate: the clone's event gets the listeners, re-bound to the cloned component where they pointed into the original.
		internal UnityEventBase CopyFor(Dictionary<Object, Object> map) {
			var e = (UnityEventBase)MemberwiseClone();
			// Unlike Unity, where Instantiate carries over only persistent (serialized) listeners,
			// this stub copies runtime listeners to the clone and rebinds those whose target is an
			// object of the original hierarchy.
			e.calls = calls.Select(d => d.Target is Object t && map.TryGetValue(t, out var n) ? Delegate.CreateDelegate(d.GetType(), n, d.Method) : d).ToList();
			return e;
		}
	}

	public class UnityEvent : UnityEventBase {
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (UnityAction c in Calls) c(); }
	}

	public class UnityEvent<T0> : UnityEventBase {
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in Calls) c(arg0); }
	}

	public class UnityEvent<T0, T1> : UnityEventBase {
		public void AddListener(UnityAction<T0, T1> call) { Add(call); }
		public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> c in Calls) c(arg0, arg1); }
	}
}
