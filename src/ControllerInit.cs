using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The init scene's controller: points the game-server client at the server from the settings,
/// runs the user-data init branch (LoadUserManager2.StartInit) and, when it reports its end through
/// LoadUserManager2.OnEndLoadPrev, opens the title.
/// Settings (environment): GAME_SERVER_URL (default "http://127.0.0.1:18080/"), GAME_SERVER_SALT
/// (default "local-dev-salt").
/// </summary>
public class ControllerInit : MonoBehaviour
{
	const string DEFAULT_SERVER_URL = "http://127.0.0.1:18080/";
	const string DEFAULT_SERVER_SALT = "local-dev-salt";

	void Start() {
		GameServerHelper.SetEndPoint(Setting("GAME_SERVER_URL", DEFAULT_SERVER_URL), Setting("GAME_SERVER_SALT", DEFAULT_SERVER_SALT));

		LoadUserManager2.OnEndLoadPrev = t => {
			SceneManager.LoadScene("title");
		};
		Singleton<LoadUserManager2>.Instance.StartInit();
	}

	static string Setting(string name, string fallback) {
		var v = Environment.GetEnvironmentVariable(name);
		return string.IsNullOrEmpty(v) ? fallback : v;
	}

	/// <summary>
	/// After the new-version or maintenance notice: there is no store page in the game's settings,
	/// so the game starts over from the init scene (the persistent objects are cleared first, as
	/// ControllerTown.OnClickRestartGame does), and the title checks again.
	/// </summary>
	public static void CheckUpdate() {
		Resources.FindObjectsOfTypeAll(typeof(DontDestroy)).ToList().ForEach(dd => Destroy(((DontDestroy)dd).gameObject));
		AssetBundleManager.UnloadAllAssets();
		TextureManager.UnloadAllResources();
		SceneManager.LoadScene("init");
	}
}
