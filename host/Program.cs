// The start: plays the Unity player's part. It starts the game-server stand-in, builds each scene
// in code when the game loads it, runs the frame loop, reads taps (stdin or a file) and prints
// what the screen shows after each tap.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host {
	public static class Program {
		public static int Main(string[] args) {
			var home = Environment.GetEnvironmentVariable("GAME_HOME");
			if (string.IsNullOrEmpty(home)) home = Path.Combine(Directory.GetCurrentDirectory(), ".gamehome");
			Directory.CreateDirectory(home);
			Engine.DataPath = home;
			var port = Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			if (string.IsNullOrEmpty(port)) port = "18080";
			if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_SERVER_URL")))
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port + "/");
			GameServerStandIn.GameServer.Start(int.Parse(port), Path.Combine(home, "server"));
			try {
				Scenes.Register();
				var screen = new ScreenPrinter(Console.Out);
				SceneManager.LoadScene("init");
				Engine.RunUntilIdle();
				screen.Print();
				var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
				string line;
				while (!Engine.QuitRequested && (line = input.ReadLine()) != null) {
					line = line.Trim();
					if (line.Length == 0 || line.StartsWith("#")) continue;
					Console.WriteLine("> " + line);
					try {
						Taps.Run(line, screen);
					} catch (Exception e) {
						var inner = e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e;
						Console.WriteLine("! " + inner.GetType().Name + ": " + inner.Message);
					}
					Engine.RunUntilIdle();
					screen.Print();
				}
				if (Engine.QuitRequested) Console.WriteLine("(quit)");
			} finally {
				GameServerStandIn.GameServer.Stop();
			}
			return 0;
		}
	}
}
