// Stand-in for Unity Analytics (engine service, not rebuilt): records the user id and the custom events and sends nothing.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static string UserId;
		public static readonly List<string> Events = new List<string>();

		public static AnalyticsResult SetUserId(string userId) { UserId = userId; return AnalyticsResult.Ok; }
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) { Events.Add(customEventName); return AnalyticsResult.Ok; }
	}
}
