// Stand-in for the Unity player loop (engine, not rebuilt): scenes built by registered builders, the frame order, the engine
// clock, message dispatch by reflection, coroutines, end-of-frame destroys, and the idle check the host waits on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		public static readonly List<Func<bool>> BusyChecks = new List<Func<bool>>();
		public static readonly List<Action> FrameHooks = new List<Action>();
		/// <summary>
		/// Each Step moves the engine clock by exactly this amount, however much real time has
		/// passed, while Unity's frame time follows the real time elapsed between frames.
		/// </summary>
		public static float FrameStep = 1f / 30f;
		public static readonly List<string> Log = new List<string>();
		public static readonly List<string> OpenedUrls = new List<string>();
		public static string DataPath = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_HOME") ?? ".gamehome");
		public static bool QuitRequested;

		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static string pendingScene, activeScene = "";
		internal static AsyncOperation pendingOp;
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, double>> destroys = new List<KeyValuePair<Object, double>>();
		internal static double time;
		internal static int frameCount, building;
		internal static bool IsOffline { get { return Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1"; } }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static bool IsIdle {
			get {
				return pendingScene == null && coroutines.Count == 0 && destroys.Count == 0
					&& !behaviours.Any(b => !b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled) && BusyChecks.All(c => !c());
			}
		}

		public static int RunUntilIdle(int maxFrames = 5000) {
			int n = 0;
			do { Step(); n++; } while (n < maxFrames && !IsIdle);
			return n;
		}

		public static void Step() {
			WWW.CompletePending();
			Input.NextFrame();
			if (pendingScene != null) SwapScene();
			foreach (var b in behaviours.ToList())
				if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled) {
					b.started = true;
					if (Call(b, FindMethod(b.GetType(), "Start", 0), null) is IEnumerator r && b is MonoBehaviour m) StartCo(m, r);
				}
			// This loop sends no FixedUpdate and runs no physics step, both of which Unity's loop
			// has. OnGUI goes out once per frame, while Unity sends it at least twice per frame,
			// once for layout and once for repaint.
			Each("Update");
			RunCoroutines(false);
			Each("LateUpdate");
			foreach (var h in FrameHooks.ToList()) try { h(); } catch (Exception e) { Debug.LogException(e); }
			Each("OnGUI");
			RunCoroutines(true);
			foreach (var d in destroys.ToList())
				if (d.Value <= time + 1e-6) { destroys.Remove(d); DestroyNow(d.Key); }
			behaviours.RemoveAll(b => b.destroyed);
			time += FrameStep;
			frameCount++;
		}

		static void SwapScene() {
			string name = pendingScene;
			pendingScene = null;
			if (!scenes.TryGetValue(name, out var build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (var r in roots.ToList()) if (!r.dontDestroy) DestroyNow(r);
			destroys.RemoveAll(d => d.Key.destroyed);
			activeScene = name;
			building++;
			try { build(); } finally { building--; }
			foreach (var r in roots.ToList()) if (r.activeInHierarchy) Activate(r);
			if (pendingOp != null) { pendingOp.isDone = true; pendingOp = null; }
		}

		/// <summary>Every live GameObject, active or not, in scene order (roots in order, each followed by its children).</summary>
		public static List<GameObject> AllObjects() {
			var list = new List<GameObject>();
			void Add(GameObject g) { list.Add(g); foreach (var c in g.transform.children) Add(c.gameObject); }
			foreach (var r in roots) if (!r.destroyed) Add(r);
			return list;
		}

		/// <summary>Sends OnApplicationPause(paused) to every awake behaviour on an active object.</summary>
		public static void Pause(bool paused) {
			foreach (var b in behaviours.ToList())
				if (b.awoken && !b.destroyed && b.go.activeInHierarchy) Call(b, FindMethod(b.GetType(), "OnApplicationPause", 1), new object[] { paused });
		}

		/// <summary>Makes Input.GetKeyDown(key) true during the next frame.</summary>
		public static void PressKey(KeyCode key) { Input.queued.Add(key); }

		/// <summary>For tests: destroys everything (DontDestroyOnLoad too), drops coroutines and a pending load, resets the
		/// clock, input, screen, Log, OpenedUrls and the PlayerPrefs cache. Registered scenes, FrameHooks and BusyChecks stay.</summary>
		public static void Reset() {
			foreach (var r in roots.ToList()) DestroyNow(r);
			roots.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear();
			pendingScene = null; pendingOp = null; activeScene = "";
			time = 0; frameCount = 0; building = 0;
			Log.Clear(); OpenedUrls.Clear(); QuitRequested = false;
			Input.Reset(); Screen.Reset(); PlayerPrefs.ResetCache(); WWW.CompletePending();
		}

		// ---- lifecycle ----
		internal static void Wake(Behaviour b) {
			if (building > 0 || b.destroyed) return;
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.enabled && !b.onEnabled && !b.destroyed && b.go.activeInHierarchy) { b.onEnabled = true; Send(b, "OnEnable"); }
		}

		internal static void Activate(GameObject go) {
			if (building > 0) return;
			foreach (var c in go.components.ToList()) {
				if (!go.activeInHierarchy) return;
				if (c is Behaviour b) Wake(b);
			}
			foreach (var t in go.transform.children.ToList()) if (t.gameObject.activeInHierarchy) Activate(t.gameObject);
		}

		internal static void Deactivate(GameObject go) {
			foreach (var c in go.components.ToList())
				if (c is Behaviour b) {
					if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
					if (b is MonoBehaviour m) StopCos(x => x.owner == m);
				}
			foreach (var t in go.transform.children.ToList()) if (t.gameObject.active) Deactivate(t.gameObject);
		}

		internal static void DestroyNow(Object o) {
			if ((object)o == null || o.destroyed) return;
			if (o is GameObject go) {
				DestroyTree(go);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform); else roots.Remove(go);
			}
			else if (o is Transform t) Debug.LogError("Can't destroy Transform component of '" + t.name + "'. If you want to destroy the game object, please call 'Destroy' on the game object instead.");
			else if (o is Component c) { if (c is Behaviour b) Teardown(b); c.go.components.Remove(c); c.destroyed = true; }
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject go) {
			foreach (var c in go.components.ToList()) if (c is Behaviour b) Teardown(b);
			foreach (var t in go.transform.children.ToList()) DestroyTree(t.gameObject);
			foreach (var c in go.components) c.destroyed = true;
			go.destroyed = true;
		}

		static void Teardown(Behaviour b) {
			if (b.destroyed) return;
			if (b.onEnabled) { b.onEnabled = false; Send(b, "OnDisable"); }
			if (b.awoken) Send(b, "OnDestroy");
			if (b is MonoBehaviour m) StopCos(x => x.owner == m);
			b.destroyed = true;
		}

		// ---- messages ----
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The instance method of that name and parameter count, of any access level, on the type or a base type.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int argc) {
			if (methods.TryGetValue((type, name, argc), out var m)) return m;
			for (var t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsGenericMethodDefinition);
			return methods[(type, name, argc)] = m;
		}

		internal static object Call(Object target, MethodInfo m, object[] args) {
			if (m == null) return null;
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (Exception e) { Debug.LogException(e); }
			return null;
		}

		internal static void Send(Behaviour b, string name) { Call(b, FindMethod(b.GetType(), name, 0), null); }

		static void Each(string name) {
			foreach (var b in behaviours.ToList())
				if (b.started && !b.destroyed && b.isActiveAndEnabled) Send(b, name);
		}

		/// <summary>SendMessage to one behaviour: a 1-parameter method taking the value, else a 0-parameter one. False when none.</summary>
		internal static bool Message(MonoBehaviour b, string name, object value) {
			MethodInfo m1 = FindMethod(b.GetType(), name, 1), m0 = FindMethod(b.GetType(), name, 0);
			Type p = m1 == null ? null : m1.GetParameters()[0].ParameterType;
			if (m1 != null && (value != null ? p.IsInstanceOfType(value) : m0 == null && !p.IsValueType)) Call(b, m1, new[] { value });
			else if (m0 != null) Call(b, m0, null);
			else return false;
			return true;
		}

		// ---- coroutines ----
		internal static Coroutine StartCo(MonoBehaviour owner, IEnumerator routine) {
			var c = new Coroutine { owner = owner };
			c.stack.Push(routine);
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		internal static void StopCos(Predicate<Coroutine> which) {
			foreach (var c in coroutines.ToList()) if (which(c)) { c.done = true; coroutines.Remove(c); }
		}

		static void Advance(Coroutine c) {
			while (!c.done) {
				var top = c.stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); StopCos(x => x == c); return; }
				if (c.done) return;
				if (!more) {
					c.stack.Pop();
					if (c.stack.Count == 0) StopCos(x => x == c);
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				c.wait = y;
				c.frame = frameCount;
				if (y is WaitForSeconds w) c.until = time + w.seconds;
				return;
			}
		}

		static bool Ready(Coroutine c, bool endOfFrame) {
			object w = c.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame || c.frame >= frameCount) return false;
			if (w is WaitForSeconds) return time + 1e-6 >= c.until;
			if (w is Coroutine o) return o.done;
			if (w is AsyncOperation a) return a.isDone;
			var p = w == null ? null : w.GetType().GetProperty("isDone");
			return p == null || p.PropertyType != typeof(bool) || (bool)p.GetValue(w);
		}

		static void RunCoroutines(bool endOfFrame) {
			foreach (var c in coroutines.ToList()) {
				if (c.done) continue;
				if (c.owner.destroyed || !c.owner.go.activeInHierarchy) { StopCos(x => x == c); continue; }
				if (Ready(c, endOfFrame)) Advance(c);
			}
		}
	}
}
