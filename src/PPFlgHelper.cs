using UnityEngine;

/// <summary>
/// On/off flags kept in PlayerPrefs as 1 or 0; a missing flag is off.
/// </summary>
public static class PPFlgHelper
{
	public static bool Get(string key) {
		return PlayerPrefs.GetInt(key, 0) == 1;
	}

	public static void Set(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
		PlayerPrefs.Save();
	}

	public static void Del(string key) {
		PlayerPrefs.DeleteKey(key);
		PlayerPrefs.Save();
	}
}
