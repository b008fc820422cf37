// Stand-in for UnityEngine.SocialPlatforms (engine, not rebuilt): the platform and local-user interfaces and the Local platform,
// whose user signs in with the id of the setting GAME_PLATFORM_ID (default "g-local-1"; an empty value makes sign-in fail).
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string id { get; } }
	public interface ILocalUser : IUserProfile { void Authenticate(Action<bool> callback); bool authenticated { get; } }
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	public class Local : ISocialPlatform
	{
		readonly Impl.LocalUser user = new Impl.LocalUser();
		public ILocalUser localUser => user;
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { callback?.Invoke(user.authenticated); }
		public void ShowAchievementsUI() { }
		public void ShowLeaderboardUI() { }
	}
}

namespace UnityEngine.SocialPlatforms.Impl
{
	public class LocalUser : ILocalUser
	{
		/// <summary>The platform account id that sign-in gives; from env GAME_PLATFORM_ID, default "g-local-1". Null or empty: sign-in fails.</summary>
		public static string PlatformId = Environment.GetEnvironmentVariable("GAME_PLATFORM_ID") ?? "g-local-1";
		string signedInId;
		public bool authenticated => signedInId != null;
		public string id => signedInId ?? "0";
		public void Authenticate(Action<bool> callback)
		{
			if (!string.IsNullOrEmpty(PlatformId)) signedInId = PlatformId;
			callback?.Invoke(authenticated);
		}
	}
}
