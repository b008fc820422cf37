// Taps typed on standard input or read from a file: each calls a public handler of a live scene
// component, as a button does.
//   Type.Method [args]        a button's handler (ConfirmManager.CloseDialog true)
//   type Type.Field text      text typed into that component's InputField first
//   pick Type.Field value     a Dropdown, Toggle or Slider set by hand (its event fires)
//   Type#2.Method [args]      the same on the second live component of that class (a list's rows)
//   click path                a tap on the object at that path as the screen prints it (its Button, or its tap handler)
//   key Escape | pause | resume | wait <seconds> | screen
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host {
	public static class Taps {
		public static void Run(string line, ScreenPrinter screen) {
			var words = line.Split(new[] { ' ' }, 2);
			var verb = words[0];
			var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
			switch (verb) {
			case "screen": screen.PrintAll(); return;
			case "wait": Wait(float.Parse(rest.Split(" ")[0], System.Globalization.CultureInfo.InvariantCulture)); return;
			case "pause": Engine.Pause(true); return;
			case "resume": Engine.Pause(false); return;
			case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); return;
			case "click": Click(rest); return;
			case "type": {
				var parts = rest.Split(new[] { ' ' }, 2);
				var field = FieldValue(parts[0]);
				var text = parts.Length > 1 ? parts[1] : string.Empty;
				((UnityEngine.UI.InputField)field).text = text;
				return;
			}
			case "pick": {
				var parts = rest.Split(new[] { ' ' }, 2);
				var field = FieldValue(parts[0]);
				var v = parts[1];
				if (field is UnityEngine.UI.Dropdown dd) dd.value = int.Parse(v);
				else if (field is UnityEngine.UI.Toggle tg) tg.isOn = bool.Parse(v);
				else if (field is UnityEngine.UI.Slider sl) sl.value = float.Parse(v, System.Globalization.CultureInfo.InvariantCulture);
				else throw new ArgumentException("cannot pick " + parts[0]);
				return;
			}
			}
			Call(verb, rest);
		}

		static void Wait(float seconds) {
			var frames = (int)Math.Ceiling(seconds / Engine.FrameStep);
			for (int i = 0; i < frames; i++) Engine.Step();
		}

		/// The live component whose class is named typeName, an active one first;
		/// "Type#3" is the third active one (a list's third row), counted as the screen numbers labels.
		public static Component Find(string typeName) {
			Component found = null;
			var hash = typeName.IndexOf('#');
			var nth = hash < 0 ? 1 : int.Parse(typeName.Substring(hash + 1));
			if (hash >= 0) typeName = typeName.Substring(0, hash);
			foreach (var go in Engine.AllObjects()) {
				foreach (var c in go.GetComponents<Component>()) {
					if (c == null || c.GetType().Name != typeName) continue;
					if (go.activeInHierarchy && --nth == 0) return c;
					if (found == null) found = c;
				}
			}
			if (found == null) throw new ArgumentException("no " + typeName + " on the screen");
			return found;
		}

		static void Click(string path) {
			var go = Engine.AllObjects().FirstOrDefault(g => g.activeInHierarchy && ScreenPrinter.PathOf(g.transform) == path);
			if (go == null) throw new ArgumentException("nothing at " + path);
			var button = go.GetComponent<UnityEngine.UI.Button>();
			if (button != null) { button.onClick.Invoke(); return; }
			foreach (var h in go.GetComponents<Component>().OfType<UnityEngine.EventSystems.IPointerClickHandler>())
				h.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
		}

		static object FieldValue(string path) {
			var dot = path.IndexOf('.');
			object target = Find(path.Substring(0, dot));
			foreach (var name in path.Substring(dot + 1).Split('.')) {
				var f = target.GetType().GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
				if (f == null) throw new ArgumentException("no field " + name);
				target = f.GetValue(target);
			}
			return target;
		}

		static void Call(string verb, string rest) {
			var dot = verb.LastIndexOf('.');
			if (dot < 0) throw new ArgumentException("unknown tap " + verb);
			var target = Find(verb.Substring(0, dot));
			var name = verb.Substring(dot + 1);
			var args = rest.Length == 0 ? new string[0] : rest.Split(' ');
			var methods = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.Where(m => m.Name == name).ToList();
			var method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length)
				?? methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(string))
				// A handler whose last parameters are optional (OnClickOpenFoodSelect(bool = false, RowDataBase = null)).
				?? methods.FirstOrDefault(m => m.GetParameters().Length > args.Length && m.GetParameters().Skip(args.Length).All(p => p.IsOptional));
			if (method == null) throw new ArgumentException("no handler " + verb + " with " + args.Length + " arguments");
			var ps = method.GetParameters();
			if (ps.Length == 1 && args.Length > 1) args = new[] { rest };
			var values = new object[ps.Length];
			for (int i = 0; i < ps.Length; i++) values[i] = i < args.Length ? Convert(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
			method.Invoke(target, values);
		}

		static object Convert(string s, Type t) {
			if (t == typeof(string)) return s;
			if (t.IsEnum) return Enum.Parse(t, s);
			if (typeof(Component).IsAssignableFrom(t)) return Find(s);
			if (t == typeof(GameObject)) return GameObject.Find(s) ?? Find(s).gameObject;
			return System.Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
