// Stand-in for Google Play Games (the GooglePlayGames plugin): its platform is activated as
// Social.Active, but this device has no Google account, so it never signs in and every report fails.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		/// <summary>Makes the Google Play Games platform the one Social uses.</summary>
		public static void Activate() {
			Social.Active = new PlayGamesPlatform();
			Debug.Log("Google Play Games: activated; no Google account on this device");
		}

		public ILocalUser localUser { get { return this; } }

		public void Authenticate(Action<bool> callback) {
			Debug.Log("Google Play Games: sign-in fails, no Google account on this device");
			if (callback != null) callback(false);
		}

		public bool authenticated { get { return false; } }
		public string userName { get { return ""; } }
		public string id { get { return ""; } }
		public bool underage { get { return false; } }

		public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
			if (callback != null) callback(false);
		}

		public void ReportScore(long score, string board, Action<bool> callback) {
			if (callback != null) callback(false);
		}

		public void ShowAchievementsUI() { Debug.Log("Google Play Games: not signed in, nothing to show"); }
		public void ShowLeaderboardUI() { Debug.Log("Google Play Games: not signed in, nothing to show"); }
	}
}
