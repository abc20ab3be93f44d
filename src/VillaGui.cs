using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The villa screen: a buy button on every upgrade element that can be bought, the player's villa
/// money, the back button, and a dialog for the story moments (after the last level, at the full
/// wedding readiness). The static water calls play the loops of the villa's fountains and
/// waterfall, in the villa and in the main menu.
/// Expects (villaMenu scene), on the object "villaGui":
///   m_BuyButtonPrefab   - a VillaUpgradeBuyButton (SpriteRenderer, Collider2D, FrameAssist); one
///                         copy goes on each element with a cost; without it, a VillaUpgradeBuyButton
///                         found in the scene is copied
///   children by name:
///   villaBackButton     - GuiBehavior + Collider2D, TextMeshPro in children (lang "villaBack")
///   villaDialog         - GuiBehavior + Collider2D + Renderer; a tap closes it; child
///                         villaDialogText (TextMeshPro)
///   villaPrice          - TextMeshPro: the price of the selected upgrade (lang "villaPrice")
/// Elsewhere in the scene: villaUpgrades (VillaMenu), VillaSummary, WeddingReadiness.
/// </summary>
public class VillaGui : MonoBehaviour
{
	/// <summary>
	/// Set when the last level is completed for the first time: the villa opens with its dialog.
	/// </summary>
	public static bool m_StartDialog = false;

	public GameObject m_BuyButtonPrefab;

	// The villa's water objects and the loop each plays.
	static readonly Dictionary<string, string> s_WaterSFX = new Dictionary<string, string>
	{
		{ "villaFountainWaterA", "mm_fountain_a" },
		{ "villaFountainWaterB", "mm_fountain_b" },
		{ "villaWaterfall", "mm_waterfall" }
	};
	static readonly HashSet<string> s_PlayingWater = new HashSet<string>();

	// Elements whose look follows another element's level once they are built (the look is
	// shared with the main menu's villa).
	static readonly string[,] s_Followers =
	{
		{ "villaUpExtensionRoof", "villaUpHouseExtension", "villaUpHouseBaseRoof" },
		{ "villaUpGarageRoof", "villaUpGarage", "villaUpHouseBaseRoof" },
		{ "villaUpHouseExtension", "villaUpHouseExtension", "villaUpHouseBase" },
		{ "villaUpGarage", "villaUpGarage", "villaUpHouseBase" },
		{ "villaUpHouseBaseB", "villaUpHouseBaseB", "villaUpHouseBase" },
		{ "villaUpBalcony", "villaUpBalcony", "villaUpHouseBase" }
	};

	VillaMenu m_VillaMenu;
	VillaSummary m_Summary;
	WeddingReadiness m_Readiness;
	GameObject m_Dialog;
	TextMeshPro m_DialogText;
	TextMeshPro m_PriceText;
	VillaUpgradeBuyButton m_Selected;
	int m_ReadinessShown;
	Dictionary<VillaUpgradeBuyButton, VillaUpgradeElement> m_Buttons = new Dictionary<VillaUpgradeBuyButton, VillaUpgradeElement>();

	#region water sounds

	public static void PlayWaterSFX(string waterObjName)
	{
		s_PlayingWater.Add(waterObjName);
		string id = WaterSFXId(waterObjName);
		if (!Singleton<AudioManager>.Instance.IsPlayingFX(id))
		{
			Singleton<AudioManager>.Instance.PlayFX(id, 1.0f);
		}
		WaterLoop.Ensure();
	}

	public static void StopWaterSFx(string waterObjName)
	{
		s_PlayingWater.Remove(waterObjName);
		AudioManager am = Singleton<AudioManager>.Instance;
		if (am == null)
		{
			return;
		}
		string id = WaterSFXId(waterObjName);
		while (am.IsPlayingFX(id))
		{
			am.StopFX(id);
		}
	}

	public static void StopAllWaterSFX()
	{
		foreach (string name in new List<string>(s_WaterSFX.Keys))
		{
			StopWaterSFx(name);
		}
		s_PlayingWater.Clear();
	}

	static string WaterSFXId(string waterObjName)
	{
		string id;
		return s_WaterSFX.TryGetValue(waterObjName, out id) ? id : waterObjName;
	}

	/// <summary>
	/// Plays the water sounds again as they end, while they are wanted, in the current scene.
	/// </summary>
	class WaterLoop : MonoBehaviour
	{
		static WaterLoop s_Instance;

		public static void Ensure()
		{
			if (s_Instance == null)
			{
				s_Instance = new GameObject("villaWaterSFX").AddComponent<WaterLoop>();
			}
		}

		void Update()
		{
			AudioManager am = Singleton<AudioManager>.Instance;
			if (am == null)
			{
				return;
			}
			foreach (string name in s_PlayingWater)
			{
				string id = WaterSFXId(name);
				if (!am.IsPlayingFX(id))
				{
					am.PlayFX(id, 1.0f);
				}
			}
		}
	}

	#endregion

	void Awake()
	{
		foreach (Transform child in transform)
		{
			switch (child.name)
			{
			case "villaBackButton":
				TextMeshPro label = child.GetComponentInChildren<TextMeshPro>();
				if (label != null)
				{
					label.text = Singleton<LangManager>.Instance.GetText("villaBack");
				}
				child.GetComponent<GuiBehavior>().OnMouseClick = delegate(GuiBehavior g) {
					OnBackClicked();
				};
				break;
			case "villaDialog":
				m_Dialog = child.gameObject;
				Transform text = child.FindChild("villaDialogText");
				m_DialogText = text != null ? text.GetComponent<TextMeshPro>() : child.GetComponentInChildren<TextMeshPro>();
				GuiBehavior dialogButton = child.GetComponent<GuiBehavior>();
				if (dialogButton != null)
				{
					dialogButton.OnMouseClick = delegate(GuiBehavior g) {
						ShowDialog(null);
					};
				}
				break;
			case "villaPrice":
				m_PriceText = child.GetComponent<TextMeshPro>();
				break;
			}
		}
		ShowDialog(null);
		Select(null);
	}

	void Start()
	{
		GameObject upgrades = GameObject.Find("villaUpgrades");
		m_VillaMenu = upgrades != null ? upgrades.GetComponent<VillaMenu>() : null;
		m_Summary = FindObjectOfType<VillaSummary>();
		m_Readiness = FindObjectOfType<WeddingReadiness>();

		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		if (m_Summary != null)
		{
			m_Summary.Cash = profile.VillaMoneyAmount;
		}
		m_ReadinessShown = CountWeddingReadiness(profile);

		Singleton<AudioManager>.Instance.SetMusic("mm_music", 1.0f, 1.0f);
		Singleton<AudioManager>.Instance.SetAmbient("mm_ambient", 2.0f);

		CreateBuyButtons();
		RefreshVilla();

		if (m_StartDialog)
		{
			m_StartDialog = false;
			ShowDialog(Singleton<LangManager>.Instance.GetTextWithNewLines("villaStartDialog"));
		}
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (m_Dialog != null && m_Dialog.collider2D != null && m_Dialog.collider2D.enabled)
			{
				ShowDialog(null);
			}
			else
			{
				OnBackClicked();
			}
		}
	}

	/// <summary>
	/// Married: the wedding decor replaces the workers, with its trophy and a word from the villa.
	/// </summary>
	public void TriggerMaxWedding()
	{
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		if (profile.GetTrophyLevel("trophyRealMarried") < TrophyKind.LEVEL3)
		{
			profile.UnlockTrophy("trophyRealMarried", TrophyKind.LEVEL3);
			Singleton<SocialManager>.Instance.ReportAchievement("trophyRealMarried", 100, true);
		}
		Singleton<SaveManager>.Instance.SaveProfile();

		RefreshVilla();
		Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", 1.0f);
		ShowDialog(Singleton<LangManager>.Instance.GetTextWithNewLines("villaWeddingDialog"));
	}

	void OnBackClicked()
	{
		Singleton<SaveManager>.Instance.SaveProfile();
		StopAllWaterSFX();
		LoadingMenu.LoadLevel("levelMenu");
	}

	void CreateBuyButtons()
	{
		GameObject template = m_BuyButtonPrefab;
		bool sceneTemplate = false;
		if (template == null)
		{
			VillaUpgradeBuyButton inScene = FindObjectOfType<VillaUpgradeBuyButton>();
			if (inScene == null)
			{
				return;
			}
			template = inScene.gameObject;
			sceneTemplate = true;
		}

		foreach (VillaUpgradeElement element in VillaUpgradeElement.AllUpgrades)
		{
			// Only elements with a price and data for their first variant can be bought; the others
			// follow other elements.
			if (element.Data == null || element.Data.UpgradeCost <= 0 || element.Upgrades.Length == 0 || element.Upgrades[0] == null || element.Upgrades[0].Data == null)
			{
				continue;
			}
			GameObject go = Instantiate(template) as GameObject;
			go.SetActive(true);
			VillaUpgradeBuyButton button = go.GetComponent<VillaUpgradeBuyButton>();
			VillaUpgradeElement target = element;
			button.OnMouseClick = delegate(GuiBehavior g) {
				if (m_Selected == button)
				{
					OnBuyClicked(target);
				}
				else
				{
					Select(button);
				}
			};
			m_Buttons[button] = element;
		}

		if (sceneTemplate)
		{
			template.SetActive(false);
		}
	}

	/// <summary>
	/// A first tap on a buy button selects its element: the button stays lit, the others dim, and
	/// the price shows (nothing to pay to change the look of a bought element). Null clears it.
	/// </summary>
	void Select(VillaUpgradeBuyButton selected)
	{
		m_Selected = selected;
		foreach (VillaUpgradeBuyButton button in m_Buttons.Keys)
		{
			button.unFreeze();
			if (button == selected)
			{
				button.fadeIn();
				button.freeze();
			}
			else if (selected != null)
			{
				button.fadeOut();
			}
		}
		if (m_PriceText != null)
		{
			VillaUpgradeElement element = selected != null ? m_Buttons[selected] : null;
			m_PriceText.text = element == null ? string.Empty : Singleton<LangManager>.Instance.GetText("villaPrice").Replace("[PRICE]", (element.IsBought ? 0 : element.Data.UpgradeCost).ToString());
		}
	}

	/// <summary>
	/// A second tap buys: an unbought element is bought as its first variant if the money covers
	/// it; a bought element with several variants changes to the next one for free.
	/// </summary>
	void OnBuyClicked(VillaUpgradeElement element)
	{
		SaveManager sm = Singleton<SaveManager>.Instance;
		SaveData profile = sm.ProfileData;
		int level;

		if (!element.IsBought)
		{
			int cost = element.Data.UpgradeCost;
			if (cost > profile.VillaMoneyAmount)
			{
				ShowDialog(Singleton<LangManager>.Instance.GetTextWithNewLines("villaNotEnoughMoney"));
				return;
			}
			profile.VillaMoneyAmount -= cost;
			level = 1;
		}
		else if (element.IsChangeable)
		{
			level = element.UpgradeLevel % element.Upgrades.Length + 1;
		}
		else
		{
			return;
		}

		profile.AddUpgrade(element.Upgrades[level - 1].name);
		element.UpgradeLevel = level;
		element.showUpgrade();
		int readyAfter = CountWeddingReadiness(profile);

		if (m_Summary != null)
		{
			m_Summary.Cash = profile.VillaMoneyAmount;
		}
		sm.SaveProfile();
		Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", 1.0f);

		Select(null);
		RefreshVilla();

		// The bar only rises: a look changed away from a wedding upgrade and back is not counted twice.
		for (; m_ReadinessShown < readyAfter; m_ReadinessShown++)
		{
			if (m_Readiness != null)
			{
				m_Readiness.AddNewUpgrade();
			}
		}
	}

	/// <summary>
	/// The number of wedding upgrades the profile owns, counted as WeddingReadiness counts them.
	/// </summary>
	static int CountWeddingReadiness(SaveData profile)
	{
		int count = 0;
		foreach (KeyValuePair<string, BalanceManager.VillaData> kv in Singleton<BalanceManager>.Instance.Villa)
		{
			if (kv.Value.UpgradeWeddingReadiness && profile.HasUpgrade(kv.Key))
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// Shows the villa as the profile has it and sets every buy button's look for the money left.
	/// </summary>
	void RefreshVilla()
	{
		if (m_VillaMenu != null)
		{
			m_VillaMenu.RefreshUpgradeScreen();
		}
		ApplyFollowers();

		foreach (KeyValuePair<VillaUpgradeBuyButton, VillaUpgradeElement> kv in m_Buttons)
		{
			kv.Key.Upgrade = kv.Value;
			if (!kv.Value.IsBought || kv.Value.IsChangeable)
			{
				kv.Key.show(true);
			}
		}
	}

	void ApplyFollowers()
	{
		Dictionary<string, VillaUpgradeElement> byName = new Dictionary<string, VillaUpgradeElement>();
		foreach (VillaUpgradeElement e in VillaUpgradeElement.AllUpgrades)
		{
			byName[e.name] = e;
		}
		for (int i = 0; i < s_Followers.GetLength(0); i++)
		{
			VillaUpgradeElement follower, built, leader;
			if (!byName.TryGetValue(s_Followers[i, 0], out follower) || !byName.TryGetValue(s_Followers[i, 1], out built) || !byName.TryGetValue(s_Followers[i, 2], out leader))
			{
				continue;
			}
			int level = built.UpgradeLevel > 0 ? leader.UpgradeLevel : 0;
			if (level <= follower.Upgrades.Length)
			{
				follower.fadeInUpgrade(level);
			}
		}
	}

	/// <summary>
	/// Shows the dialog with the text, or hides it for null.
	/// </summary>
	void ShowDialog(string text)
	{
		if (m_Dialog == null)
		{
			return;
		}
		bool show = text != null;
		if (m_DialogText != null && show)
		{
			m_DialogText.text = text;
		}
		foreach (Renderer r in m_Dialog.GetComponentsInChildren<Renderer>(true))
		{
			r.enabled = show;
		}
		foreach (TextMeshPro tmp in m_Dialog.GetComponentsInChildren<TextMeshPro>(true))
		{
			tmp.enabled = show;
		}
		foreach (Collider2D c in m_Dialog.GetComponentsInChildren<Collider2D>(true))
		{
			c.enabled = show;
		}
	}
}
