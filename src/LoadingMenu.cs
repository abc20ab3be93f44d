using UnityEngine;

/// <summary>
/// Loads a level behind the preloading splash.
/// </summary>
public class LoadingMenu : MonoBehaviour
{
	public static void LoadLevel(string level, string param = "")
	{
		Singleton<PreLoadingSplashManager>.Instance.ShowLoadingSplash();
		Application.LoadLevel(level);
	}
}
