using System;
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;
using LitJson;

/// <summary>
/// The server clock. Init reads the time from the game server ("time/" beside the other paths of
/// GameServerHelper.EndPointBase); afterwards the clock is that time moved on by the time passed since
/// (Time.realtimeSinceStartup). Before a successful Init, and offline, it is the local clock (UTC, as
/// the server's). A failed Init keeps the last good reading.
/// </summary>
public static class ServerTimeManager
{
	static bool Synced;
	static DateTime SyncedTime;
	static float SyncedAt;

	public static void Init(UnityAction<bool> OnEnd)
	{
		if (string.IsNullOrEmpty(GameServerHelper.EndPointBase)) {
			Debug.LogWarning("ServerTimeManager.Init: no server end point");
			AsyncManager.RunBoolReturn(OnEnd, false);
			return;
		}
		AsyncManager.AddCoroutine(LoadTime(OnEnd));
	}

	static IEnumerator LoadTime(UnityAction<bool> OnEnd)
	{
		WWW w = new WWW(GameServerHelper.EndPointBase + "/time/");
		while (!w.isDone) {
			yield return null;
		}
		bool ok = false;
		if (string.IsNullOrEmpty(w.error)) {
			try {
				JsonData res = JsonMapper.ToObject(w.text);
				SyncedTime = DateTime.ParseExact((string)res["now"], "yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
				SyncedAt = Time.realtimeSinceStartup;
				Synced = ok = true;
				Debug.Log("ServerTime is " + SyncedTime.ToString());
			} catch (Exception e) {
				Debug.LogWarning("ServerTimeManager: " + e.Message);
			}
		} else {
			Debug.LogWarning("ServerTimeManager: " + w.url + "\n" + w.error);
		}
		AsyncManager.RunBoolReturn(OnEnd, ok);
	}

	public static DateTime CurrentTime()
	{
		if (!Synced) {
			return DateTime.UtcNow;
		}
		return SyncedTime.AddSeconds(Time.realtimeSinceStartup - SyncedAt);
	}

	public static DateTime Now()
	{
		return CurrentTime();
	}

	/// <summary>
	/// The game day of the server clock: it rolls over at 05:00, as DeployManager.ThisDay.
	/// </summary>
	public static DateTime CurrentSystemDay()
	{
		return DateHelper.CurrentDate(CurrentTime());
	}
}
