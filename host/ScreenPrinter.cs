// Prints what the screen shows: the scene, every visible label (changed ones after a tap), the
// URLs opened and the new log lines.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host {
	public class ScreenPrinter {
		readonly TextWriter Out;
		Dictionary<string, string> Shown = new Dictionary<string, string>();
		string Scene = string.Empty;
		int LogSeen, UrlSeen, NoticeSeen;

		public ScreenPrinter(TextWriter output) { Out = output; }

		public static string PathOf(Transform t) {
			var names = new List<string>();
			for (; t != null; t = t.parent) names.Insert(0, t.gameObject.name);
			return string.Join("/", names);
		}

		/// Every open panel and every active, non-empty label, keyed by its object path.
		public static Dictionary<string, string> Visible() {
			var now = new Dictionary<string, string>();
			foreach (var go in Engine.AllObjects()) {
				if (!go.activeInHierarchy) continue;
				// An open dialog or panel shows even before its labels have text.
				var key = PathOf(go.transform);
				if (go.name.StartsWith("GOPanel") || go.name.StartsWith("Panel")) now[key] = "(open)";
				var lbl = go.GetComponent<UnityEngine.UI.Text>();
				var text = lbl != null && lbl.enabled ? lbl.text : ValueOf(go);
				if (string.IsNullOrEmpty(text)) continue;
				var k = key; var n = 2;
				while (now.ContainsKey(k)) k = key + "#" + n++;
				now[k] = text.Replace("\n", "\\n");
			}
			return now;
		}

		/// What a toggle, slider, input field or the log viewer shows.
		static string ValueOf(GameObject go) {
			var rp = go.GetComponent<Reporter>();
			if (rp != null) return rp.Lines.Count + " log lines";
			var tg = go.GetComponent<UnityEngine.UI.Toggle>();
			if (tg != null) return tg.isOn ? "[x]" : "[ ]";
			var sl = go.GetComponent<UnityEngine.UI.Slider>();
			if (sl != null) return sl.value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
			var ip = go.GetComponent<UnityEngine.UI.InputField>();
			return ip != null ? ip.text : null;
		}

		static string Short(string line) {
			line = line.Replace("\n", "\\n");
			return line.Length > 300 ? line.Substring(0, 300) + "..." : line;
		}

		public void Print() { Show(false); }
		public void PrintAll() { Show(true); }

		void Show(bool all) {
			var scene = SceneManager.GetActiveScene().name;
			if (scene != Scene || all) Out.WriteLine("[scene " + scene + "]");
			Scene = scene;
			var now = Visible();
			foreach (var kv in now)
				if (all || !Shown.TryGetValue(kv.Key, out var old) || old != kv.Value) Out.WriteLine("  " + kv.Key + ": " + kv.Value);
			if (!all) foreach (var gone in Shown.Keys.Where(k => !now.ContainsKey(k))) Out.WriteLine("  - " + gone);
			Shown = now;
			for (; UrlSeen < Engine.OpenedUrls.Count; UrlSeen++) Out.WriteLine("  url: " + Engine.OpenedUrls[UrlSeen]);
			// Local notifications the game has scheduled with the device.
			var notices = NotificationManager.Scheduled;
			if (notices.Count < NoticeSeen) { Out.WriteLine("  notices cleared"); NoticeSeen = 0; }
			for (; NoticeSeen < notices.Count; NoticeSeen++) Out.WriteLine("  notice in " + notices[NoticeSeen].DelaySeconds + "s: " + notices[NoticeSeen].Title + ": " + notices[NoticeSeen].Body);
			for (; LogSeen < Engine.Log.Count; LogSeen++) Out.WriteLine("  log: " + Short(Engine.Log[LogSeen]));
			Out.Flush();
		}
	}
}
