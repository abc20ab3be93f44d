// Stand-in for Amazon GameCircle (the GameCircle plugin's GameCircleSocial): a social platform for
// Social.Active on a device with no Amazon account; it never signs in and every report fails.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCircleSocial : ISocialPlatform, ILocalUser
{
	private static GameCircleSocial s_Instance;

	public static GameCircleSocial Instance {
		get {
			if (s_Instance == null) {
				s_Instance = new GameCircleSocial();
			}
			return s_Instance;
		}
	}

	public ILocalUser localUser { get { return this; } }

	public void Authenticate(Action<bool> callback) {
		Debug.Log("GameCircle: sign-in fails, no Amazon account on this device");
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

	public void ShowAchievementsUI() { Debug.Log("GameCircle: not signed in, nothing to show"); }
	public void ShowLeaderboardUI() { Debug.Log("GameCircle: not signed in, nothing to show"); }
}
