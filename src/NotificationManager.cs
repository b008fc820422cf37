using System.Collections.Generic;

/// <summary>
/// Local notifications: what is scheduled is kept in a list until it is reset.
/// </summary>
public static class NotificationManager
{
	public class Notice
	{
		public string Title;
		public string Body;
		public int DelaySeconds;
	}

	public static readonly List<Notice> Scheduled = new List<Notice>();

	public static void AddNotification(string title, string body, int delaySeconds) {
		Scheduled.Add(new Notice() { Title = title, Body = body, DelaySeconds = delaySeconds });
	}

	/// <summary>
	/// Cancels every scheduled notification.
	/// </summary>
	public static void ResetNotification() {
		Scheduled.Clear();
	}
}
