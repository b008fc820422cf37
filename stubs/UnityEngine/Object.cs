// Stand-in for UnityEngine's Object (engine, not rebuilt): name, "null once destroyed" comparisons, Instantiate (deep clone
// of a GameObject hierarchy with references remapped to the clones), Destroy at end of frame, DontDestroyOnLoad, FindObject(s)OfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		string m_Name = "";

		public string name {
			get { return this is Component c && c.go != null ? c.go.name : m_Name; }
			set { if (this is Component c && c.go != null) c.go.name = value; else m_Name = value; }
		}

		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original); }
		static Object Clone(Object original) {
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original is GameObject g ? g : original is Component c ? c.gameObject : null;
			if (src == null) { var o = (Object)original.MemberwiseClone(); o.name = original.name + "(Clone)"; return o; }
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(src, map);
			clone.name = src.name + "(Clone)";
			foreach (var comp in map.Values.OfType<Component>().Where(x => !(x is Transform)).ToList()) Remap(comp, map);
			if (clone.activeInHierarchy) Engine.Activate(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			var go = new GameObject(src.name);
			go.active = src.active;
			Transform st = src.transform, t = go.transform;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			map[src] = go; map[st] = t;
			foreach (var c in src.components) {
				if (c is Transform) continue;
				// The shallow clone carries every field, including private and non-serialized
				// ones, which Unity's Instantiate does not copy since it copies only serialized
				// data.
				var k = (Component)c.MemberwiseClone();
				k.go = go;
				if (k is Behaviour b) { b.awoken = b.started = b.onEnabled = false; Engine.behaviours.Add(b); }
				go.components.Add(k);
				map[c] = k;
			}
			foreach (var child in st.children) CloneTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		// Points every field (and array / List<> element) that refers into the cloned hierarchy at its clone; lists, arrays and
		// UnityEvents are copied so the clone does not share them with the original.
		static void Remap(Component comp, Dictionary<Object, Object> map) {
			for (var type = comp.GetType(); type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					object v = f.GetValue(comp), n = RemapValue(v, map);
					if (!ReferenceEquals(v, n)) f.SetValue(comp, n);
				}
		}

		static object RemapValue(object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
			if (v is Array a) {
				var copy = (Array)a.Clone();
				if (a.Rank == 1) for (int i = 0; i < copy.Length; i++) copy.SetValue(RemapValue(copy.GetValue(i), map), i);
				return copy;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				var copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (var x in l) copy.Add(RemapValue(x, map));
				return copy;
			}
			if (v is Events.UnityEventBase e) return e.CopyFor(map);
			return v;
		}

		public static void Destroy(Object obj) { if (obj != null) Engine.destroys.Add(new KeyValuePair<Object, double>(obj, Engine.time)); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target is GameObject g ? g : target is Component c ? c.gameObject : null;
			if (go != null) go.dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return FindAll(type, false).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindAll(typeof(T), false).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) { return ToArray(type, FindAll(type, false)); }

		internal static Object[] ToArray(Type type, IEnumerable<Object> items) {
			var list = items.ToList();
			var arr = (Object[])Array.CreateInstance(type, list.Count);
			for (int i = 0; i < list.Count; i++) arr[i] = list[i];
			return arr;
		}

		internal static IEnumerable<Object> FindAll(Type type, bool includeInactive) {
			foreach (var go in Engine.AllObjects()) {
				if (!includeInactive && !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components) if (type.IsInstanceOfType(c)) yield return c;
			}
		}
	}

	public class UnityException : Exception {}
}
