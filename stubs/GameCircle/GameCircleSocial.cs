// Stand-in for Amazon GameCircle (the GameCircle plugin's GameCircleSocial): a social platform for
// Social.Active on a device with no Amazon account; it never signs in and every report fails.
using UnityEngine.SocialPlatforms;

public class GameCircleSocial : LocalPlatform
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

	GameCircleSocial() : base("GameCircle", "Amazon") { }
}
