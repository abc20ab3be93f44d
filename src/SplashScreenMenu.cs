using System.Collections;
using UnityEngine;

/// <summary>
/// The splash shown once the promo landing page closes or cannot open: the localized splash image
/// for SPLASH_TIME seconds, then the main menu.
/// Expects (splashScreen scene): this behaviour on an object whose child "splash" has a
/// SpriteRenderer (else the object's own renderer is used); SparkPromoCameraHelper.m_splashMenu
/// points here.
/// </summary>
public class SplashScreenMenu : MonoBehaviour
{
	const float SPLASH_TIME = 2.0f;

	Renderer m_Splash;
	bool m_Shown = false;

	void Awake()
	{
		Transform splash = transform.FindChild("splash");
		m_Splash = splash != null ? splash.renderer : renderer;
		if (m_Splash != null)
		{
			// Hidden while the landing page is up.
			m_Splash.enabled = false;
		}
	}

	/// <summary>
	/// Shows the splash once; later calls (the page may report both close and dismiss) are ignored.
	/// </summary>
	public void ShowSplashScreen()
	{
		if (m_Shown)
		{
			return;
		}
		m_Shown = true;

		if (m_Splash != null)
		{
			SpriteRenderer sr = m_Splash as SpriteRenderer;
			if (sr != null)
			{
				sr.sprite = Resources.Load<Sprite>(Singleton<LangManager>.Instance.LocalizationFolder + "/Img/EX_splash_local");
			}
			m_Splash.enabled = true;
		}

		StartCoroutine(LoadMainMenu());
	}

	IEnumerator LoadMainMenu()
	{
		// Real time, so a time scale left at 0 cannot hold the splash forever.
		float end = Time.realtimeSinceStartup + SPLASH_TIME;
		while (Time.realtimeSinceStartup < end)
		{
			yield return null;
		}
		LoadingMenu.LoadLevel("mainMenu");
	}
}
