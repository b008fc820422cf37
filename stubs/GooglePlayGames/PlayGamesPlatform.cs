// Stand-in for the Google Play Games plugin's PlayGamesPlatform (third-party, not rebuilt): the Local platform of
// UnityEngine.SocialPlatforms (sign-in with the GAME_PLATFORM_ID setting), made Social.Active by Activate.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : Local
	{
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();
		public static PlayGamesPlatform Activate() { Social.Active = Instance; return Instance; }
		public bool IsAuthenticated() => localUser.authenticated;
	}
}
