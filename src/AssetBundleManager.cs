using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using LitJson;

/// <summary>
/// Serves the game's assets by bundle and asset name from the data folder: data/&lt;bundle&gt;/&lt;name&gt;.json.
/// A ScriptableObject asset (NeoMasterObject, GameVariables) is the JSON of its fields; a GameObject
/// asset is a blank placeholder named after the asset. The folder is the setting GAME_DATA_DIR, or
/// else the first folder "data" holding "master" found upward from the program's folder or the
/// current folder. The game's server address that the data names (DATA_SERVER_URL) is read as the
/// setting GAME_SERVER_URL, the server GameServerHelper is pointed at. Loaded assets are kept until
/// UnloadAllAssets.
/// </summary>
public class AssetBundleManager : Singleton<AssetBundleManager>
{
	public const string DATA_DIR_SETTING = "GAME_DATA_DIR";
	const string DATA_SERVER_URL = "http://127.0.0.1:18080/";

	static string dataDir;
	static readonly Dictionary<string, UnityEngine.Object> Loaded = new Dictionary<string, UnityEngine.Object>();

	static string DataDir
	{
		get
		{
			if (dataDir == null) {
				dataDir = FindDataDir();
			}
			return dataDir;
		}
	}

	static string FindDataDir()
	{
		string setting = Environment.GetEnvironmentVariable(DATA_DIR_SETTING);
		if (!string.IsNullOrEmpty(setting)) {
			return Path.GetFullPath(setting);
		}
		foreach (string start in new string[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() }) {
			for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent) {
				string candidate = Path.Combine(d.FullName, "data");
				if (Directory.Exists(Path.Combine(candidate, "master"))) {
					return candidate;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Reports whether the data folder is there (the bundles are read from it on demand).
	/// </summary>
	public void Init(UnityAction<bool> OnEnd)
	{
		bool ok = DataDir != null && Directory.Exists(DataDir);
		if (!ok) {
			Debug.LogWarning("AssetBundleManager: no data folder (" + DATA_DIR_SETTING + ")");
		}
		AsyncManager.RunBoolReturn(OnEnd, ok);
	}

	/// <summary>
	/// Calls OnEnd(true, asset), or OnEnd(false, null) when the asset is missing or unreadable.
	/// </summary>
	public static void GetAsset<T>(string bundle, string name, Action<bool, T> OnEnd) where T : UnityEngine.Object
	{
		T asset = null;
		try {
			asset = Load<T>(bundle, name);
		} catch (Exception e) {
			Debug.LogWarning("AssetBundleManager: " + bundle + "/" + name + " " + e.Message);
		}
		if (asset == null) {
			Debug.LogWarning("AssetBundleManager: no asset " + bundle + "/" + name);
		}
		if (OnEnd != null) {
			OnEnd(asset != null, asset);
		}
	}

	static T Load<T>(string bundle, string name) where T : UnityEngine.Object
	{
		string key = bundle + "/" + name;
		UnityEngine.Object cached;
		if (Loaded.TryGetValue(key, out cached) && cached != null && cached is T) {
			return (T)cached;
		}
		if (DataDir == null) {
			return null;
		}
		string path = Path.Combine(DataDir, bundle, name + ".json");
		if (!File.Exists(path)) {
			return null;
		}
		string text = File.ReadAllText(path);
		string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
		if (!string.IsNullOrEmpty(server)) {
			text = text.Replace(DATA_SERVER_URL, server.TrimEnd('/') + "/");
		}
		UnityEngine.Object asset;
		if (typeof(T) == typeof(GameObject)) {
			GameObject go = new GameObject(name);
			go.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(go);
			asset = go;
		} else if (typeof(ScriptableObject).IsAssignableFrom(typeof(T))) {
			asset = FromJson<T>(text);
			asset.name = name;
		} else {
			return null;
		}
		Loaded[key] = asset;
		return (T)asset;
	}

	/// <summary>
	/// LitJson reads the fields into a plain instance; they are copied into one made the engine's way.
	/// </summary>
	static T FromJson<T>(string text) where T : UnityEngine.Object
	{
		T read = JsonMapper.ToObject<T>(text);
		ScriptableObject made = ScriptableObject.CreateInstance(typeof(T));
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (typeof(ScriptableObject).IsAssignableFrom(f.DeclaringType) && f.DeclaringType != typeof(ScriptableObject)) {
				f.SetValue(made, f.GetValue(read));
			}
		}
		return (T)(UnityEngine.Object)made;
	}

	public static void UnloadAllAssets()
	{
		foreach (UnityEngine.Object asset in Loaded.Values) {
			if (asset is GameObject) {
				UnityEngine.Object.Destroy(asset);
			}
		}
		Loaded.Clear();
	}
}
