// Starts the program (host/) as a player would, in a fresh home folder with its own server port,
// types the taps and returns what the screen showed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class GameRun : IDisposable {
	static int NextPort = 19000 + (Environment.ProcessId % 500) * 20;
	public readonly string Home = Path.Combine(Path.GetTempPath(), "gamehome-" + Guid.NewGuid().ToString("N"));
	public int Port = Interlocked.Increment(ref NextPort);
	public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

	public GameRun() { Directory.CreateDirectory(Home); }

	/// Runs the program once: each string is a tap; an Action runs once every tap before it has
	/// been handled. Returns everything the program printed.
	public string Play(params object[] steps) {
		var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll")) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			UseShellExecute = false, WorkingDirectory = Home,
		};
		psi.Environment["GAME_HOME"] = Home;
		psi.Environment["GAME_SERVER_PORT"] = Port.ToString();
		foreach (var kv in Env) psi.Environment[kv.Key] = kv.Value;
		var output = new StringBuilder();
		using (var p = new Process { StartInfo = psi }) {
			p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			p.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
			p.Start();
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			int marks = 0;
			foreach (var step in steps) {
				if (step is Action act) {
					var mark = "wait 0 #" + (++marks);
					p.StandardInput.WriteLine(mark);
					p.StandardInput.Flush();
					var until = DateTime.Now.AddSeconds(60);
					while (!Printed(output, "> " + mark) && DateTime.Now < until && !p.HasExited) Thread.Sleep(20);
					act();
				} else {
					p.StandardInput.WriteLine((string)step);
				}
			}
			p.StandardInput.Close();
			if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException(output.ToString()); }
			p.WaitForExit();
			lock (output) return output.ToString();
		}
	}

	static bool Printed(StringBuilder output, string line) {
		lock (output) return output.ToString().Contains(line);
	}

	/// The device's PlayerPrefs file.
	public JsonObject Prefs() {
		var file = Path.Combine(Home, "playerprefs.json");
		return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
	}

	public string Pref(string key) { return (string)Prefs()["strings"]?[key]; }

	public void SetPref(string key, string value) {
		var prefs = Prefs();
		if (prefs["strings"] == null) prefs["strings"] = new JsonObject();
		prefs["strings"][key] = value;
		File.WriteAllText(Path.Combine(Home, "playerprefs.json"), prefs.ToJsonString());
	}

	/// A config file of the server stand-in (Playable.json, Deploy.json, Discount.json, rss.xml).
	public void SetServerConfig(string name, string text) {
		var dir = Path.Combine(Home, "server", "config");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, name), text);
	}

	/// The server stand-in's rows (stock, score, counter), as it keeps them.
	public JsonObject ServerRows() {
		var file = Path.Combine(Home, "server", "server-rows.json");
		return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file)).AsObject() : new JsonObject();
	}

	public void SetServerRows(JsonObject rows) {
		Directory.CreateDirectory(Path.Combine(Home, "server"));
		File.WriteAllText(Path.Combine(Home, "server", "server-rows.json"), rows.ToJsonString());
	}

	/// The game's data/ copied into the home folder, which this run then reads (GAME_DATA_DIR);
	/// returns its master folder.
	public string CopyData() {
		var src = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(src, "data", "master"))) src = Path.GetDirectoryName(src);
		var data = Path.Combine(Home, "data");
		foreach (var f in Directory.GetFiles(Path.Combine(src, "data"), "*", SearchOption.AllDirectories)) {
			var to = Path.Combine(data, Path.GetRelativePath(Path.Combine(src, "data"), f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		Env["GAME_DATA_DIR"] = data;
		return Path.Combine(data, "master");
	}

	/// One cell of a master table in the copied data.
	public static void SetCell(string file, string id, string col, string value) {
		var t = JsonNode.Parse(File.ReadAllText(file));
		int n = (int)t["RecordNum"];
		var keys = new List<string>();
		foreach (var k in t["KeyList"].AsArray()) keys.Add((string)k);
		var vals = t["ValueList"].AsArray();
		int row = 0;
		while ((string)vals[row] != id) row++;
		vals[keys.IndexOf(col) * n + row] = value;
		File.WriteAllText(file, t.ToJsonString());
	}

	public void Dispose() {
		try { Directory.Delete(Home, true); } catch (IOException) { }
	}
}
