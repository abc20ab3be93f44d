// Stand-in for Unity's UnityEngine.SocialPlatforms (Social, ISocialPlatform, ILocalUser): a device
// with no sign-in service. The local user never authenticates and every report fails.
using System;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>
	/// Unity's ILocalUser also derives from IUserProfile and has friends and LoadFriends; this stub
	/// keeps only sign-in, name, id and underage.
	/// </summary>
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
		string userName { get; }
		string id { get; }
		bool underage { get; }
	}

	/// <summary>
	/// Unity's ISocialPlatform also loads achievements, scores and users and creates leaderboards;
	/// this stub only reports and shows the two screens.
	/// </summary>
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	/// <summary>The platform of a device with no sign-in: nothing authenticates, reports fail. The
	/// sign-in services' stand-ins are this platform under their own names.</summary>
	public class LocalPlatform : ISocialPlatform, ILocalUser
	{
		readonly string m_Service, m_Account;
		public LocalPlatform() : this("Social", "") { }
		protected LocalPlatform(string service, string account) { m_Service = service; m_Account = account; }
		public ILocalUser localUser { get { return this; } }
		public void Authenticate(Action<bool> callback)
		{
			Debug.Log(m_Service + ": sign-in fails, no " + m_Account + " account on this device");
			if (callback != null) callback(false);
		}
		public bool authenticated { get { return false; } }
		public string userName { get { return ""; } }
		public string id { get { return ""; } }
		public bool underage { get { return false; } }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
		public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
		public void ShowAchievementsUI() { Debug.Log(m_Service + ": not signed in, nothing to show"); }
		public void ShowLeaderboardUI() { Debug.Log(m_Service + ": not signed in, nothing to show"); }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		public static ISocialPlatform Active = new LocalPlatform();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string id, double progress, Action<bool> callback) { Active.ReportProgress(id, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}
}
