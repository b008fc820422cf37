// Stand-in for UnityEngine's GameObject and Component (engine, not rebuilt): components, activation (Awake/OnEnable/OnDisable
// through Engine), GetComponent*, AddComponent, Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, dontDestroy;

		public GameObject() : this("New Game Object") {}
		public GameObject(string name) {
			this.name = name;
			// Every GameObject here gets a RectTransform, whereas in Unity a new GameObject gets a
			// plain Transform.
			transform = new RectTransform { go = this };
			components.Add(transform);
			Engine.roots.Add(this);
		}

		public Transform transform { get; }

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) {
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was && !activeInHierarchy) Engine.Deactivate(this);
			else if (!was && activeInHierarchy) Engine.Activate(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			if (typeof(Transform).IsAssignableFrom(componentType)) return transform;
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.go = this;
			components.Add(c);
			if (c is Behaviour b) { Engine.behaviours.Add(b); if (activeInHierarchy) Engine.Wake(b); }
			return c;
		}

		public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default(T); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return Walk(includeInactive).OfType<T>().FirstOrDefault(); }

		internal IEnumerable<Component> Walk(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) yield break;
			foreach (var c in components.ToList()) yield return c;
			foreach (var t in transform.children.ToList())
				foreach (var c in t.gameObject.Walk(includeInactive)) yield return c;
		}

		public static GameObject Find(string name) {
			string[] path = name.TrimStart('/').Split(new[] { '/' }, 2);
			foreach (var go in Engine.AllObjects()) {
				if (!go.activeInHierarchy || go.name != path[0]) continue;
				if (path.Length == 1) return go;
				var t = go.transform.Find(path[1]);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public void SendMessage(string methodName) {
			bool received = false;
			foreach (var c in components.ToList()) if (c is MonoBehaviour b && !b.destroyed) received |= Engine.Message(b, methodName, null);
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
	}

	public class Behaviour : Component {
		internal bool awoken, started, onEnabled;
		bool m_Enabled = true;
		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (!awoken || destroyed || !go.activeInHierarchy) return;
				if (value && !onEnabled) { onEnabled = true; Engine.Send(this, "OnEnable"); }
				else if (!value && onEnabled) { onEnabled = false; Engine.Send(this, "OnDisable"); }
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && go != null && go.activeInHierarchy; } }
	}
}
