// Builds a scene's objects in code, as the Unity editor's scene file would: a component on its own
// object, and each serialized field that a scene would fill (an object or a component) filled with a
// child object named after the field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host {
	public static class SceneBuilder {
		/// A new object carrying T, its serialized fields filled with children.
		public static T Make<T>(string name = null, Transform parent = null) where T : Component {
			return (T)Make(typeof(T), name, parent);
		}

		public static Component Make(Type type, string name = null, Transform parent = null) {
			// Built inactive, as a scene is loaded: Awake runs once every field is set, when the
			// scene's roots are activated.
			var go = new GameObject(name ?? type.Name);
			go.SetActive(false);
			if (parent != null) go.transform.SetParent(parent, false);
			var c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
			Wire(c, 2);
			if (parent != null) go.SetActive(true);
			return c;
		}

		public static IEnumerable<FieldInfo> SerializedFields(Type t) {
			for (; t != null && t != typeof(MonoBehaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsLiteral) continue;
					if (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) yield return f;
				}
			}
		}

		/// Fills each empty object or component field with a child named after the field.
		public static void Wire(Component c, int depth) {
			// A dialog's labels and buttons sit inside its panel, so they hide with it.
			var fields = SerializedFields(c.GetType()).OrderBy(f => f.Name != "GOPanel").ToList();
			Transform under = c.transform;
			foreach (var f in fields) {
				var v = f.GetValue(c);
				if (v is UnityEngine.Object o ? o != null : v != null) continue;
				var t = f.FieldType;
				if (t == typeof(PlayMakerFSM)) {
					// The FSM sits on the object whose methods its states call.
					f.SetValue(c, c.gameObject.AddComponent<PlayMakerFSM>());
				} else if (t == typeof(GameObject)) {
					var child = new GameObject(f.Name);
					child.transform.SetParent(under, false);
					f.SetValue(c, child);
					if (f.Name == "GOPanel") under = child.transform;
				} else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition) {
					if (depth <= 0 && typeof(MonoBehaviour).IsAssignableFrom(t) && (t.Namespace ?? "").StartsWith("UnityEngine") == false) continue;
					var child = new GameObject(f.Name);
					child.transform.SetParent(under, false);
					Component comp = t == typeof(Transform) ? child.transform : child.AddComponent(t);
					f.SetValue(c, comp);
					if (depth > 0) Wire(comp, depth - 1);
				} else if (typeof(ScriptableObject).IsAssignableFrom(t) && !t.IsAbstract) {
					f.SetValue(c, ScriptableObject.CreateInstance(t));
				}
			}
		}

		/// A row prefab: an inactive object carrying the row component, its labels wired.
		public static GameObject Prefab(Type rowType, Transform parent) {
			var c = Make(rowType, rowType.Name, parent);
			c.gameObject.SetActive(false);
			return c.gameObject;
		}

		public static object Get(object target, string field) {
			var f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			return f.GetValue(target);
		}

		public static void Hide(object target, params string[] fields) {
			foreach (var n in fields) {
				var v = Get(target, n);
				if (v is GameObject go) go.SetActive(false);
				else if (v is Component cc) cc.gameObject.SetActive(false);
			}
		}
	}
}
