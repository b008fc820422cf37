// Stand-in for Unity Ads 2.x (UnityEngine.Advertisements, engine service, not rebuilt): a rewarded ad that "plays" for
// AdSeconds of engine time and then reports ShowResult.Finished; an ad is ready unless one is showing or env GAME_ADS_READY is "0".
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		/// <summary>Whether an ad can be shown; from env GAME_ADS_READY ("0" = none ready), default true.</summary>
		public static bool Ready = Environment.GetEnvironmentVariable("GAME_ADS_READY") != "0";
		/// <summary>Engine seconds an ad plays before its result is reported.</summary>
		const float AdSeconds = 1f;

		static float left;
		static Action<ShowResult> callback;
		static readonly Action tick = Tick;
		static readonly Func<bool> busy = () => isShowing;

		public static bool isShowing { get; private set; }

		public static bool IsReady() => Ready && !isShowing;

		public static void Show(string placementId, ShowOptions showOptions)
		{
			if (!IsReady()) { showOptions?.resultCallback?.Invoke(ShowResult.Failed); return; }
			if (!Engine.FrameHooks.Contains(tick)) Engine.FrameHooks.Add(tick);
			if (!Engine.BusyChecks.Contains(busy)) Engine.BusyChecks.Add(busy);
			isShowing = true;
			left = AdSeconds;
			callback = showOptions?.resultCallback;
		}

		static void Tick()
		{
			if (!isShowing) return;
			left -= Engine.FrameStep;
			if (left > 0f) return;
			isShowing = false;
			Action<ShowResult> cb = callback;
			callback = null;
			cb?.Invoke(ShowResult.Finished);
		}
	}
}
