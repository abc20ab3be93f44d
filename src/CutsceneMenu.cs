using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Plays a cutscene in the "cutsceneMenu" scene as a sequence of pages: the lang texts
/// "&lt;id&gt;_1", "&lt;id&gt;_2", ... (else the single text "&lt;id&gt;"), each with the image
/// "cutscenes/&lt;id&gt;_&lt;n&gt;". A tap moves on, PAGE_TIME seconds do too, Escape or the skip
/// button ends it. Then it goes where the game goes on: the intro to the level map, the special
/// chapter's intro to its first level, a level's cutscene to where the summary would have gone, and
/// the cutscene after the last level to the More Games page, then the villa.
/// Expects (cutsceneMenu scene), under the object holding this behaviour (found by name):
///   cutsceneText   - TextMeshPro, the page's text
///   cutsceneImage  - optional SpriteRenderer, the page's image
///   cutsceneSkip   - optional GuiBehavior + Collider2D, TextMeshPro in children (lang "cutsceneSkip")
/// and a camera with SparkPromoCameraHelper (for the More Games page).
/// </summary>
public class CutsceneMenu : MonoBehaviour
{
	const float PAGE_TIME = 6.0f;
	const int MAX_PAGES = 50;

	static string s_CutsceneId = string.Empty;
	static string s_FromLevel = string.Empty;
	static bool s_IsLast = false;

	TextMeshPro m_Text;
	SpriteRenderer m_Image;
	List<string> m_Pages = new List<string>();
	int m_Page = -1;
	float m_PageEnd;
	bool m_Finished = false;

	/// <summary>
	/// Loads the cutscene screen and plays the cutscene with that id there.
	/// </summary>
	public static void PlayCutscene(string id)
	{
		s_CutsceneId = id;
		s_FromLevel = string.Empty;
		s_IsLast = false;

		if (id != "CutIntro" && id != "CutCEIntro")
		{
			// A level's cutscene: where it was played from decides where the game goes on.
			LevelManager lm = Singleton<LevelManager>.Instance;
			s_FromLevel = lm.LevelID;
			LevelManager.LevelData data = lm.CurrentLevel;
			s_IsLast = data != null && (data.HappyEnd || string.IsNullOrEmpty(data.Next));
		}

		Time.timeScale = 1.0f;
		LoadingMenu.LoadLevel("cutsceneMenu");
	}

	void Awake()
	{
		LangManager lang = Singleton<LangManager>.Instance;
		foreach (Transform t in transform)
		{
			switch (t.name)
			{
			case "cutsceneText":
				m_Text = t.GetComponent<TextMeshPro>();
				break;
			case "cutsceneImage":
				m_Image = t.GetComponent<SpriteRenderer>();
				break;
			case "cutsceneSkip":
				TextMeshPro label = t.GetComponentInChildren<TextMeshPro>();
				if (label != null)
				{
					label.text = lang.GetText("cutsceneSkip");
				}
				GuiBehavior skip = t.GetComponentInChildren<GuiBehavior>();
				if (skip != null)
				{
					skip.OnMouseClick = delegate(GuiBehavior g) {
						Finish();
					};
				}
				break;
			}
		}

		for (int i = 1; i <= MAX_PAGES; i++)
		{
			string text = lang.GetTextOrNull(s_CutsceneId + "_" + i);
			if (text == null)
			{
				break;
			}
			m_Pages.Add(text.Replace("\\n", System.Environment.NewLine));
		}
		if (m_Pages.Count == 0)
		{
			string text = lang.GetTextOrNull(s_CutsceneId);
			if (text != null)
			{
				m_Pages.Add(text.Replace("\\n", System.Environment.NewLine));
			}
		}
	}

	void Start()
	{
		Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
		NextPage();
	}

	void Update()
	{
		if (m_Finished)
		{
			return;
		}
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Finish();
		}
		else if (Input.GetMouseButtonUp(0) && !TouchesSkip())
		{
			NextPage();
		}
		else if (Time.realtimeSinceStartup >= m_PageEnd)
		{
			NextPage();
		}
	}

	/// <summary>
	/// True while the skip button is under the finger, so its tap does not also turn the page.
	/// </summary>
	bool TouchesSkip()
	{
		Transform skip = transform.FindChild("cutsceneSkip");
		return skip != null && Singleton<SortedRaycastManager>.Instance.InteractWith(skip.gameObject);
	}

	void NextPage()
	{
		m_Page++;
		if (m_Page >= m_Pages.Count)
		{
			Finish();
			return;
		}
		if (m_Text != null)
		{
			m_Text.text = m_Pages[m_Page];
		}
		if (m_Image != null)
		{
			m_Image.sprite = Resources.Load<Sprite>("cutscenes/" + s_CutsceneId + "_" + (m_Page + 1));
		}
		m_PageEnd = Time.realtimeSinceStartup + PAGE_TIME;
	}

	void Finish()
	{
		if (m_Finished)
		{
			return;
		}
		m_Finished = true;
		if (m_Text != null)
		{
			m_Text.text = string.Empty;
		}
		GoOn();
	}

	void GoOn()
	{
		if (s_CutsceneId == "CutIntro")
		{
			LoadingMenu.LoadLevel("levelMenu");
		}
		else if (s_CutsceneId == "CutCEIntro")
		{
			LoadingMenu.LoadLevel("x01");
		}
		else if (s_IsLast)
		{
			SparkPromoManager promo = Singleton<SparkPromoManager>.Instance;
			promo.ShowMoreGamesAfterLastLevel();
			// The camera helper loads the villa once the page closes; with no page shown (no
			// network), the villa is loaded at once.
			if (!promo.IsActiveUI)
			{
				LoadingMenu.LoadLevel("villaMenu");
			}
		}
		else if (s_FromLevel == "b04" && !Singleton<SparkPromoManager>.Instance.IsFullgamePurchased)
		{
			Paywall.QuitAfterClick = false;
			Singleton<SparkPromoManager>.Instance.PaywallRequestFromGame = true;
			LoadingMenu.LoadLevel("paywall");
		}
		else if (VillaMenu.IsGotoVilla())
		{
			LoadingMenu.LoadLevel("villaMenu");
		}
		else if (s_FromLevel.StartsWith("x"))
		{
			LoadingMenu.LoadLevel("CElevelMenu");
		}
		else
		{
			LoadingMenu.LoadLevel("levelMenu");
		}
	}
}
