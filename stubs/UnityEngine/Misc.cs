// Stand-in for UnityEngine's Time, Debug, Application, Screen, QualitySettings, Input, Caching, the enums and inspector
// attributes the scripts use (engine, not rebuilt): all on Engine's clock and settings; nothing touches a real device.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public static class Time {
		public static float realtimeSinceStartup { get { return (float)Engine.time; } }
		public static float deltaTime { get { return Engine.FrameStep; } }
	}

	public static class Debug {
		static string Str(object message) { return message == null ? "Null" : message.ToString(); }
		public static void Log(object message) { Engine.Log.Add(Str(message)); }
		public static void LogWarning(object message) { Engine.Log.Add("Warning: " + Str(message)); }
		public static void LogError(object message) { Engine.Log.Add("Error: " + Str(message)); }
		public static void LogException(Exception exception) { Engine.Log.Add("Exception: " + exception); }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage {
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian,
		Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian,
		Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
	}
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32 }

	public static class Application {
		/// <summary>
		/// Fixed at Android in this stub; Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static NetworkReachability internetReachability {
			get { return Engine.IsOffline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}
		/// <summary>
		/// Always English here; Unity reads the device's language.
		/// </summary>
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static string dataPath { get { return Engine.DataPath; } }
		public static int targetFrameRate { get; set; } = -1;
		public static void OpenURL(string url) { Engine.OpenedUrls.Add(url); }
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class Screen {
		public static int width { get; private set; } = 720;
		public static int height { get; private set; } = 1280;
		/// <summary>
		/// Only the size is stored; the fullscreen flag and refresh rate are ignored.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate) { Screen.width = width; Screen.height = height; }
		internal static void Reset() { width = 720; height = 1280; }
	}

	public static class QualitySettings { public static int vSyncCount { get; set; } = 1; }
	/// <summary>
	/// Clears nothing and always reports success.
	/// </summary>
	public static class Caching { public static bool ClearCache() { return true; } }

	public static class Input {
		internal static HashSet<KeyCode> queued = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static void NextFrame() { down = queued; queued = new HashSet<KeyCode>(); }
		internal static void Reset() { queued.Clear(); down.Clear(); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		/// <summary>
		/// Always false, and touchCount is always 0, so pointer and touch input never arrive in
		/// this stub.
		/// </summary>
		public static bool GetMouseButtonDown(int button) { return false; }
		public static int touchCount { get { return 0; } }
	}

	// Inspector attributes: they only mark fields and classes.
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) {} }
	[AttributeUsage(AttributeTargets.Field)]
	public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) {} }
	[AttributeUsage(AttributeTargets.Field)]
	public class MultilineAttribute : Attribute { public MultilineAttribute() {} public MultilineAttribute(int lines) {} }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) {} }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute {}
}

namespace UnityEngine.Assertions {
	// Stand-in for UnityEngine.Assertions (engine, not rebuilt): GrandMenuReminder imports the namespace and calls nothing in it.
	public static class Assert {}
}
