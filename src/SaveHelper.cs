using UnityEngine;

/// <summary>
/// Saves strings by key in PlayerPrefs.
/// </summary>
public static class SaveHelper
{
	public static bool SaveData(string key, string value) {
		try {
			PlayerPrefs.SetString(key, value);
			PlayerPrefs.Save();
			return true;
		} catch (System.Exception e) {
			Debug.LogWarning(e.Message);
			return false;
		}
	}

	/// <summary>
	/// The saved text, or null when nothing is saved under the key.
	/// </summary>
	public static string LoadData(string key) {
		if (!PlayerPrefs.HasKey(key)) {
			return null;
		}
		return PlayerPrefs.GetString(key);
	}

	public static bool ExistSave(string key) {
		return PlayerPrefs.HasKey(key);
	}

	public static void Delete(string key) {
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
	}
}
