// Stand-in for UnityEngine.SceneManagement (engine, not rebuilt): a load swaps scenes at the start of the next frame, using
// the builder registered with Engine.RegisterScene.
namespace UnityEngine.SceneManagement {
	public struct Scene {
		internal Scene(string name) { this.name = name; }
		public string name { get; }
	}

	public static class SceneManager {
		public static void LoadScene(string sceneName) { Engine.pendingScene = sceneName; }
		public static AsyncOperation LoadSceneAsync(string sceneName) { LoadScene(sceneName); return Engine.pendingOp = new AsyncOperation(); }
		public static Scene GetActiveScene() { return new Scene(Engine.activeScene); }
	}
}
