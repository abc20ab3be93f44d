// Stand-in for Google Play Games (the GooglePlayGames plugin): its platform is activated as
// Social.Active, but this device has no Google account, so it never signs in and every report fails.
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : LocalPlatform
	{
		PlayGamesPlatform() : base("Google Play Games", "Google") { }

		/// <summary>Makes the Google Play Games platform the one Social uses.</summary>
		public static void Activate() {
			Social.Active = new PlayGamesPlatform();
			Debug.Log("Google Play Games: activated; no Google account on this device");
		}
	}
}
