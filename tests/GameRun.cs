// Starts the program (host/) as a player would, in a fresh home folder with its own server port,
// types the taps and returns what the screen showed.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

public class GameRun : IDisposable {
	static int NextPort = 19000 + (Environment.ProcessId % 500) * 2;
	public readonly string Home = Path.Combine(Path.GetTempPath(), "gamehome-" + Guid.NewGuid().ToString("N"));
	public readonly int Port = Interlocked.Increment(ref NextPort);
	public readonly Dictionary<string, string> Env = new Dictionary<string, string>();

	public GameRun() { Directory.CreateDirectory(Home); }

	/// Runs the program once on these taps and returns everything it printed.
	public string Play(params string[] taps) {
		var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "host.dll")) {
			RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
			UseShellExecute = false, WorkingDirectory = Home,
		};
		psi.Environment["GAME_HOME"] = Home;
		psi.Environment["GAME_SERVER_PORT"] = Port.ToString();
		foreach (var kv in Env) psi.Environment[kv.Key] = kv.Value;
		using (var p = Process.Start(psi)) {
			var err = p.StandardError.ReadToEndAsync();
			var output = p.StandardOutput.ReadToEndAsync();
			foreach (var t in taps) p.StandardInput.WriteLine(t);
			p.StandardInput.Close();
			if (!p.WaitForExit(120000)) { p.Kill(true); throw new TimeoutException(output.Result); }
			return output.Result + err.Result;
		}
	}

	public void Dispose() {
		try { Directory.Delete(Home, true); } catch (IOException) { }
	}
}
