/*
 * Drives the world-map level select screen. Start reads the player's save profile, wires the fixed
 * menu buttons by name, and builds every region's level buttons, unlock state, reward badges and
 * unlock particles. It then decides what opens first. Taps move through a small state machine: a
 * region is highlighted on the overview, a second tap opens its map with selectRegion, a level is
 * selected, and a second tap on it or Play loads its scene. deselectRegion returns to the
 * overview. Progress changes found while building the map, such as unlocked levels, regions and
 * memorials, are written back to the profile through SaveManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TMPro;

/// <summary>
/// Runs in two modes picked from the scene name: the regular world map (regions, minimaps,
/// memorials, tutorial) or the "CE" menu. The CE menu has no region overview, shows Play directly,
/// and can be locked behind a gold profile or completion of e10.
/// </summary>
public class LevelMenu : MonoBehaviour {

    /// <summary>
    /// Seconds the special region's map stays open in StartSpecialRegionShow before it closes
    /// again.
    /// </summary>
    private const float SPECIAL_SHOW_TIME = 2.1f;

    /// <summary>
    /// Horizontal shift applied by LumiaGUICorrection to the buttons on the side that the screen
    /// orientation puts at risk.
    /// </summary>
    public float m_LumiaOffset;
    /// <summary>
    /// LevelsCount and LevelComplateCount go up by one for each level button passed to
    /// setLevelButton, on top of their inspector values. They are meaningful only after
    /// setupButtonsAndMemorials has run.
    /// </summary>
    [System.Serializable]
    public class Region {
        public GameObject Button;
        public GameObject Minimap;
        public GameObject Map;
        public GameObject Memorial;
        public int LevelComplateCount;
        public int LevelsCount;
    }

    /// <summary>
    /// Offsets as authored, captured in Start. LumiaGUICorrection builds every new offset from
    /// these rather than from the current value, so repeated calls or orientation flips never add
    /// up.
    /// </summary>
    Vector2 m_LevelInfoDefaultRspOffset;
    Vector2 m_RegionInfoDefaultRspOffset;
    Vector2 m_MainMenuButtonDefaultRspOffset;
    Vector2 m_TrophyButtonDefaultRspOffset;
    Vector2 m_VillaButtonDefaultRspOffset;
    Vector2 m_PlayButtonDefaultRspOffset;
    Vector2 m_SelectRegionButtonDefaultRspOffset;
    ScreenOrientation m_LastScreenOrientation;

    Transform m_MainMenuButton;
    Transform m_TrophyButton;
    Transform m_VillaButton;
    Transform m_PlayButton;

    /// <summary>
    /// Parent of the fixed menu buttons; Start matches its children by GameObject name.
    /// </summary>
    public Transform m_levelMenuButtons;
    /// <summary>
    /// Its Target follows the selected level or region button and is set to null when nothing is
    /// selected.
    /// </summary>
    public LevelIndicator m_levelIndicator;

    public UnityEngine.Object m_ConfirmMenuPrefab;
    public GameObject m_LevelRewardBonusPrefab;
    public GameObject m_LevelRewardDevPrefab;
    public GameObject m_UnlockParticlesPrefab;

    public LevelInfo m_LevelInfo;

    public GameObject m_BackgroundMap;
    public GameObject m_Blur;
    public GameObject m_BlurGlass;

    public Region[] m_Regions;
    /// <summary>
    /// Sprite frame sets swapped onto a completed level's button, picked by the best medal earned:
    /// gold, else silver, else bronze.
    /// </summary>
    public Sprite[] m_GoldNode;
    public Sprite[] m_SilverNode;
    public Sprite[] m_BronzeNode;

    /// <summary>
    /// m_CurrentRegion is the region whose map is open (set by selectRegion, cleared by
    /// deselectRegion). m_selectedRegion is the region highlighted on the overview. The two can
    /// differ.
    /// </summary>
    private Region m_CurrentRegion;
    /// <summary>
    /// Level button transform. Its name minus the "levelBtn" prefix is the level id used by
    /// LevelManager, SaveData and LoadingMenu.
    /// </summary>
    private Transform m_selectedLevel;
    private Transform m_levelPlayButton;
    private Region m_selectedRegion;
    private ConfirmMenu m_ConfirmMenu;
    private GameObject m_ButtonPlay;
    private GameObject m_ButtonBack;
    private GameObject m_ButtonMainMenu;
    private GameObject m_ButtonSelectRegion;
    private CameraPinch m_CameraPinch;
    private SaveData m_PlayerData;
    private GameObject[] m_MapGlows;
    /// <summary>
    /// Created on first use. Each entry is shown once and then removed from the list. Entries with
    /// a null Region belong to a memorial; the others belong to a newly unlocked level's region.
    /// </summary>
    private List<LevelUnlockParticles> m_UnlockParticles;
    private LevelManager m_LevelManager;
    /// <summary>
    /// Set by setLevelButton when a special level unlocks on this visit. setupRegions reads it to
    /// decide whether to play StartSpecialRegionShow.
    /// </summary>
    private Region m_SpecialRegionUnlocked = null;
    private GameObject m_RegionInfo;
    private TextMeshPro m_RegionInfoText;
    private TextMeshPro m_RegionInfoDesc;
    
    /// <summary>
    /// True when the loaded scene name contains "CE".
    /// </summary>
    bool CEMenu;

    public Tutorial m_Tutorial;

    /// <summary>
    /// When the saved selected level is one of these ids on entry, the rate prompt is scheduled.
    /// </summary>
    private string[] m_RateGameLvlTriggers = new string[] {"a06", "b10", "c10", "d09", "e10" };

    public Paywall m_Paywall;
	
	/// <summary>
	/// WaitForSeconds and the fades below run on scaled time, so a time scale left at zero by a
	/// paused scene would freeze this menu.
	/// </summary>
	void Awake() {
		Time.timeScale = 1;
	}
	
	/// <summary>
	/// The order matters. The profile must exist before buttons are built, and
	/// setupButtonsAndMemorials must run before setupRegions because it selects the saved level and
	/// fills the region counters that setupRegions reads.
	/// </summary>
	void Start () {
        m_PlayerData = Singleton<SaveManager>.Instance.ProfileData;
        m_LevelManager = Singleton<LevelManager>.Instance;
        m_SpecialRegionUnlocked = null;
        CEMenu = Application.loadedLevelName.Contains("CE");

        // Every later step reads m_PlayerData, so without a profile the menu leaves at once for
        // the main menu.
        if (m_PlayerData == null) {
            LoadingMenu.LoadLevel("mainMenu");
            return;
        }
        
        // Each recognised button gets its click handler and has its default responsive offset
        // recorded for LumiaGUICorrection. Names that don't match are ignored.
        foreach (Transform button in m_levelMenuButtons) {
            switch (button.name) {
            case "levelMainMenuButton":
                button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (o) => {mainMenuAction();};
                m_ButtonMainMenu = button.gameObject;
                m_MainMenuButtonDefaultRspOffset = button.GetComponent<GuiResponsive>().Offset;
                break;
            case "levelPlayButton":
                m_ButtonPlay = button.gameObject;
                button.GetComponentInChildren<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("levelPlayButton");
                LocalizeFont(button.GetComponentInChildren<TextMeshPro>());
                button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (o) => {startGameAction();};
                // On the regular map, Play and Select region stay hidden until a region is opened
                // or highlighted.
                if (!CEMenu)
                    m_ButtonPlay.SetActive(false);
                m_PlayButtonDefaultRspOffset = button.GetComponent<GuiResponsive>().Offset;
                break;
            case "levelSelectRegionButton":
                m_ButtonSelectRegion = button.gameObject;
                button.GetComponentInChildren<TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("levelSelectRegionButton");
                LocalizeFont(button.GetComponentInChildren<TextMeshPro>());
                button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (o) => {
                    StartCoroutine(selectRegion(m_selectedRegion, false));
                };
                if (!CEMenu)
                    m_ButtonSelectRegion.SetActive(false);
                m_SelectRegionButtonDefaultRspOffset = button.GetComponent<GuiResponsive>().Offset;
                break;
            case "levelVillaButton":
                // In the CE menu this slot is reused as a guide button, or hidden when
                // SaveManager.ENABLE_GUIDE is off.
                if (CEMenu) {
                    if (!SaveManager.ENABLE_GUIDE)
                        button.gameObject.SetActive(false);
                    else
                        button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (o) => {guideAction();};
                } else {
                    button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (o) => {villaAction();};
                    button.gameObject.SetActive(Singleton<SaveManager>.Instance.ProfileData.VillaUnlocked);
                    m_VillaButton = button;
                    m_VillaButtonDefaultRspOffset = button.GetComponent<GuiResponsive>().Offset;
                }
                break;
            case "levelTrophiesButton":
                m_TrophyButton = button;
                m_TrophyButtonDefaultRspOffset = button.GetComponent<GuiResponsive>().Offset;
                button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (o) => {trophiesAction();};
                break;
            case "levelBackButton":
                m_ButtonBack = button.gameObject;
                // Back is only wired on the regular map. In both modes it starts hidden and
                // selectRegion shows it.
                if (!CEMenu) {
                    button.GetComponentInChildren<GuiBehavior>().OnMouseClick += (o) => {StartCoroutine(deselectRegion());};
                    m_ButtonBack.SetActive(false);
                } else
                    m_ButtonBack.SetActive(false);
                break;
            default:
                break;
            }
        }

        // The region info panel holds a "title" and a "levelsCount" text child, filled by
        // ShowRegionInfo, and starts hidden.
        m_RegionInfo = GameObject.Find("regionInfo");
        if (m_RegionInfo != null) {
            foreach (Transform child in m_RegionInfo.transform) {
                if (child.name == "title") {
                    m_RegionInfoText = child.GetComponent<TextMeshPro>();
                    LocalizeFont(m_RegionInfoText);
                } else if (child.name == "levelsCount") {
                    m_RegionInfoDesc = child.GetComponent<TextMeshPro>();
                    LocalizeFont(m_RegionInfoDesc);
                }
            }
            m_RegionInfo.SetActive(false);
        }
        
        m_LevelInfoDefaultRspOffset = m_LevelInfo.GetComponent<GuiResponsive>().Offset;
        m_RegionInfoDefaultRspOffset = m_RegionInfo.GetComponent<GuiResponsive>().Offset;
        
        m_LevelInfo.gameObject.SetActive(false);
        // Map glows are turned off while a region map is open and turned back on by
        // deselectRegion.
        m_MapGlows = GameObject.FindGameObjectsWithTag("LevelMapGlow");

        m_levelIndicator.Target = null;

        setupButtonsAndMemorials();
        if (!CEMenu) {
            setupRegions();
        }

        // The confirm dialog is used by Update and mainMenuAction to ask before leaving to the
        // main menu.
        if (m_ConfirmMenuPrefab != null)
            m_ConfirmMenu = (Instantiate(m_ConfirmMenuPrefab) as GameObject).GetComponentInChildren<ConfirmMenu>();

        if (!CEMenu)
            StartCoroutine(ShowTutorial());

        // With CE access granted, the info panel and Play appear only when the saved selection is
        // a CE level, meaning its id contains "x".
        if (CEMenu) {
            if (Singleton<SaveManager>.Instance.IsGoldProfile || Singleton<SaveManager>.Instance.ProfileData.GetLevelData("e10").LevelCompleted) {
                if (m_PlayerData.SelectedLevel.Contains("x")) {
                    m_LevelInfo.gameObject.SetActive(true);
                    m_ButtonPlay.SetActive(true);
                } else {
                    m_LevelInfo.gameObject.SetActive(false);
                    m_ButtonPlay.SetActive(false);
                }
            }
        }
        Singleton<AudioManager>.Instance.PlayFX("mm_screen_show");
        Singleton<AudioManager>.Instance.SetMusic("mm_music");
        
        Singleton<LangManager>.Instance.SetLocalizedTMProFonts();

        // The rate prompt is delayed 0.3 s so it opens after the menu has appeared. An id of "e11"
        // would also need that level completed.
        foreach (var item in m_RateGameLvlTriggers) {
            if (item == m_PlayerData.SelectedLevel) {

                if (item == "e11") {
                    if (m_PlayerData.GetLevelData(item).LevelCompleted)
                        StartCoroutine(ShowRatePrompt(item, 0.3f));
                } else
                    StartCoroutine(ShowRatePrompt(item, 0.3f));
            }
        }

        // Memorial particles created in setupButtonsAndMemorials play right away on the overview
        // and are then dropped from the list so they play once.
        if (m_UnlockParticles != null ) {
            LevelUnlockParticles p = m_UnlockParticles.Find(x => x.name.Contains("memorial"));
            if (p) {
                p.SetActive(true);
                m_UnlockParticles.Remove(p);
            }
        }
	}
    /// <summary>
    /// Waits one frame so the scene's other Start methods have run, then shows the map tutorial
    /// once per profile. The seen flag is saved immediately.
    /// </summary>
    IEnumerator ShowTutorial() {

        yield return null;

        if (!CEMenu && Singleton<SaveManager>.Instance.AreTutorialsOn && !Singleton<SaveManager>.Instance.ProfileData.MapTutorialSeen) {
            m_Tutorial.gameObject.SetActive(true);
            m_Tutorial.ShowInfoTapOrClick("tut_map",
            new Vector2(0, 0),
            null,
            true,
            true,
            null,
            gravity: "SW"
            );
            Singleton<SaveManager>.Instance.ProfileData.MapTutorialSeen = true;
            Singleton<SaveManager>.Instance.SaveProfile();
        }
    }
    /// <summary>
    /// Fills the overview panel for a highlighted region. For example, with 3 of 10 levels done,
    /// "[X]/[Y]" in the localized text becomes "3/10". It hides the level panel and shows Select
    /// region.
    /// </summary>
    void ShowRegionInfo(Region region) {
        if (m_RegionInfoText != null) {
            m_RegionInfoText.text = Singleton<LangManager>.Instance.GetText(region.Button.name);
        }
        if (m_RegionInfoDesc != null) {
            string text = Singleton<LangManager>.Instance.GetText("chaptersCompleted");
            m_RegionInfoDesc.text = text.Replace("[X]/[Y]",
                region.LevelComplateCount.ToString() + "/" + region.LevelsCount.ToString());
        }
        m_LevelInfo.gameObject.SetActive(false);
        m_ButtonSelectRegion.SetActive(true);
        m_RegionInfo.SetActive(true);
    }
    /// <summary>
    /// Centered layout is used for the full-screen CE locked message. Otherwise the panel sits in
    /// the upper-left at offset (3, -10), with the subtitle raised by 17.
    /// </summary>
    void ChangeLevelInfoPosition(bool center) {
        if (m_LevelInfo != null) {
            GuiResponsive gr = m_LevelInfo.GetComponent<GuiResponsive>();
            if (gr == null) return;
            if (center) {
                gr.Anchor = GuiResponsive.GuiAnchor.MiddleCenter;
                gr.Offset = Vector2.zero;
                m_LevelInfo.SetSubtitleLabelPosition(Vector3.zero);
            } else {
                gr.Anchor = GuiResponsive.GuiAnchor.UpperLeft;
                gr.Offset = new Vector2(3, -10);
                m_LevelInfo.SetSubtitleLabelPosition(new Vector3(0, 17, 0));
            }
        }
    }
	
	/// <summary>
	/// Builds every level button from LevelManager data and the profile, selects the saved level,
	/// and unlocks memorials for regions whose normal levels are all completed. In the CE menu
	/// without access, it only shows the locked message.
	/// </summary>
	void setupButtonsAndMemorials() {
        // Locked CE: the level list and Play are removed and only the "CEAccessLocked" info is
        // shown.
        if (CEMenu && !Singleton<SaveManager>.Instance.IsGoldProfile && !Singleton<SaveManager>.Instance.ProfileData.GetLevelData("e10").LevelCompleted) {
            
            GameObject.Find("levels").SetActive(false);
            ChangeLevelInfoPosition(true);
            m_LevelInfo.gameObject.SetActive(true);
            m_LevelInfo.SetLevelInfo("CEAccessLocked");
            GameObject.Find("levelPlayButton").SetActive(false);
        } else if (CEMenu && SaveManager.SURVEY) {
            GameObject.Find("levels").SetActive(false);
            ChangeLevelInfoPosition(true);
            m_LevelInfo.gameObject.SetActive(true);
            m_LevelInfo.SetLevelInfo("CEAccessLocked");
            GameObject.Find("levelPlayButton").SetActive(false);
        } else {

            ChangeLevelInfoPosition(false);
            // Name of the button to preselect; for example, a saved "a03" becomes "levelBtna03".
            string selectedLevelName = "levelBtn" + m_PlayerData.SelectedLevel;
            
            // In survey builds a saved level outside the survey set falls back to b04.
            if (SaveManager.SURVEY && !IsLevelSurvey(m_PlayerData.SelectedLevel)) {
                selectedLevelName = "levelBtnb04";
            }
            // The first CE level is always unlocked when entering the CE menu with access. This is
            // set on the profile object and written whenever the profile is next saved.
            if (CEMenu) {
                SaveData.ProfileLevelData firstLevelData = Singleton<SaveManager>.Instance.ProfileData.GetLevelData("x01");
                if (!firstLevelData.LevelUnlocked) {
                    firstLevelData.LevelUnlocked = true;
                }
            }
            

            // setup buttons
            foreach (Region region in m_Regions) {
                // Local copy so each region's click handler keeps its own region. The assignment
                // also replaces any handler set earlier on that button.
                Region regionRef = region;
                if (!CEMenu) {
                    GuiBehavior guib = region.Button.GetComponent<GuiBehavior>();
                    guib.OnMouseClick = (o) => {regionAction(regionRef);};
                }
                var levels = region.Map.transform.FindChild("levels");
                var buttons = levels.gameObject.GetComponentsInChildren<LevelButton>(true);
                bool mapCompleted = true;
                foreach (var levelButton in buttons) {
                    string lvlName = levelButton.gameObject.name;
                    lvlName = lvlName.Replace("levelBtn", string.Empty);
                    LevelManager.LevelData level = m_LevelManager.GetById(lvlName);
                    setLevelButton(levelButton, level);
                    // Selecting here sets m_selectedLevel, which setupRegions then uses to pick
                    // the region to open or unlock.
                    if (levelButton.name == selectedLevelName) {
                        selectLevel(levelButton.transform);
                        m_LevelInfo.SetLevelInfo(selectedLevelName, level);
                    }
                    // Special levels don't count toward the region's completion, so a memorial can
                    // appear while its special level is still locked.
                    if (level.SpecialValue == "Special")
                        continue;
                    SaveData.ProfileLevelData levelData = m_PlayerData.GetLevelData(lvlName);
                    if (!levelData.LevelCompleted)
                        mapCompleted = false;
                }
                // The memorial is shown every visit once the map is complete. Particles are
                // spawned only on the visit that first records the unlock.
                if (mapCompleted && !CEMenu) {
                    region.Memorial.SetActive(true);
                    if (!m_PlayerData.IsMemorialUnlocked(region.Memorial.name)) {

                        m_PlayerData.UnlockMemorial(region.Memorial.name);
                        if (m_UnlockParticles == null) {
                            m_UnlockParticles = new List<LevelUnlockParticles>();
                        }
                        GameObject go = Instantiate((Object)m_UnlockParticlesPrefab) as GameObject;
                        LevelUnlockParticles up = go.GetComponent<LevelUnlockParticles>();
                        m_UnlockParticles.Add(up);
                        // A null Region together with the memorial's name is how Start and
                        // deselectRegion find this entry later.
                        up.Region = null;
                        up.name = region.Memorial.name;
                        Transform ptSpot = region.Memorial.transform.FindChild("particleSpot");
                        up.Target = ptSpot.gameObject;
                    }
                }
            }
        }
	}

    /// <summary>
    /// Shifts the left-side buttons by -m_LumiaOffset in LandscapeLeft, and the right-side panels
    /// and buttons by +m_LumiaOffset in LandscapeRight, resetting the opposite side to its default.
    /// Other orientations change nothing. Back reuses the main menu button's default offset.
    /// </summary>
    public void LumiaGUICorrection () {
        if (Screen.orientation == ScreenOrientation.LandscapeLeft) {
            m_ButtonMainMenu.GetComponent<GuiResponsive>().Offset = new Vector2(m_MainMenuButtonDefaultRspOffset.x - m_LumiaOffset, m_MainMenuButtonDefaultRspOffset.y);
            m_ButtonBack.GetComponent<GuiResponsive>().Offset = new Vector2(m_MainMenuButtonDefaultRspOffset.x - m_LumiaOffset, m_MainMenuButtonDefaultRspOffset.y);
            m_VillaButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_VillaButtonDefaultRspOffset.x - m_LumiaOffset, m_VillaButtonDefaultRspOffset.y);
            m_TrophyButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_TrophyButtonDefaultRspOffset.x - m_LumiaOffset, m_TrophyButtonDefaultRspOffset.y);
            m_LevelInfo.GetComponent<GuiResponsive>().Offset = new Vector2(m_LevelInfoDefaultRspOffset.x, m_LevelInfoDefaultRspOffset.y);
            m_RegionInfo.GetComponent<GuiResponsive>().Offset = new Vector2(m_RegionInfoDefaultRspOffset.x, m_RegionInfoDefaultRspOffset.y);
            m_ButtonPlay.GetComponent<GuiResponsive>().Offset = new Vector2(m_PlayButtonDefaultRspOffset.x, m_PlayButtonDefaultRspOffset.y);
            m_ButtonSelectRegion.GetComponent<GuiResponsive>().Offset = new Vector2(m_SelectRegionButtonDefaultRspOffset.x, m_SelectRegionButtonDefaultRspOffset.y);
        } else if (Screen.orientation == ScreenOrientation.LandscapeRight) {
            m_ButtonMainMenu.GetComponent<GuiResponsive>().Offset = new Vector2(m_MainMenuButtonDefaultRspOffset.x, m_MainMenuButtonDefaultRspOffset.y);
            m_ButtonBack.GetComponent<GuiResponsive>().Offset = new Vector2(m_MainMenuButtonDefaultRspOffset.x, m_MainMenuButtonDefaultRspOffset.y);
            m_VillaButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_VillaButtonDefaultRspOffset.x, m_VillaButtonDefaultRspOffset.y);
            m_TrophyButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_TrophyButtonDefaultRspOffset.x, m_TrophyButtonDefaultRspOffset.y);
            m_LevelInfo.GetComponent<GuiResponsive>().Offset = new Vector2(m_LevelInfoDefaultRspOffset.x + m_LumiaOffset, m_LevelInfoDefaultRspOffset.y);
            m_RegionInfo.GetComponent<GuiResponsive>().Offset = new Vector2(m_RegionInfoDefaultRspOffset.x + m_LumiaOffset, m_RegionInfoDefaultRspOffset.y);
            m_ButtonPlay.GetComponent<GuiResponsive>().Offset = new Vector2(m_PlayButtonDefaultRspOffset.x + m_LumiaOffset, m_PlayButtonDefaultRspOffset.y);
            m_ButtonSelectRegion.GetComponent<GuiResponsive>().Offset = new Vector2(m_SelectRegionButtonDefaultRspOffset.x + m_LumiaOffset, m_SelectRegionButtonDefaultRspOffset.y);
        }
    }
	
	/// <summary>
	/// Runs only on the regular map. If the selected level's region is not yet unlocked, it unlocks
	/// and saves it and points the indicator at its button; otherwise it opens that region's map
	/// instantly.
	/// </summary>
	void setupRegions() {
		
		if (m_selectedLevel != null) {
			DynamicFields fields = m_selectedLevel.GetComponent<DynamicFields>();
			string regionName = fields.GetValue("region").Trim();
            Region region = m_Regions.FirstOrDefault(x => x.Minimap.name == regionName);
			if (!m_PlayerData.IsRegionUnlocked(regionName)) {
                // The special region show only runs on a visit that also unlocks the selected
                // level's region.
                if (m_SpecialRegionUnlocked != null) {
                    StartCoroutine(StartSpecialRegionShow());
                }
				m_PlayerData.UnlockRegion(regionName);
                m_levelIndicator.Target = region.Button.gameObject;
                Singleton<SaveManager>.Instance.SaveProfile();
            } else {
                StartCoroutine(selectRegion(region, true));
            }
		}
		
		// Regions with unfinished levels show their number badge at frame 48.
		foreach (Region region in m_Regions) {
			if (region.LevelsCount > region.LevelComplateCount) {
				foreach (Transform child in region.Button.transform) {
					if (child.name == "number") {
						child.GetComponent<SpriteRenderer>().enabled = true;
						child.GetComponent<FrameAssist>().Frame = 48;
					}
				}
			}
			// Minimaps appear only for unlocked regions or full access. Survey builds also hide
			// regions outside the survey set.
			if (SaveManager.SURVEY) {
				if (!IsRegionSurvey(region.Minimap.name)) {
					region.Minimap.SetActive(false);
				} else {
					region.Minimap.SetActive(m_PlayerData.IsRegionUnlocked(region.Minimap.name) || m_PlayerData.FullAcess);
				}
			} else {
				region.Minimap.SetActive(m_PlayerData.IsRegionUnlocked(region.Minimap.name) || m_PlayerData.FullAcess);
			}
		}
	}
    /// <summary>
    /// Waits the given delay in scaled time, then asks SparkPromoManager to show the rate prompt
    /// for that level.
    /// </summary>
    IEnumerator ShowRatePrompt(string lvlName, float delay) {
        yield return new WaitForSeconds(delay);
        Singleton<SparkPromoManager>.Instance.DisplayRatePrompt(lvlName);
    }
    /// <summary>
    /// Timeline: at 0 s the special region opens and all map colliders are disabled, at 2.1 s it
    /// closes, at 2.6 s input returns. With full access, a Wales special region skips the show.
    /// </summary>
    IEnumerator StartSpecialRegionShow() {
        if (m_PlayerData.FullAcess && m_SpecialRegionUnlocked.Map.name == "Wales")
            yield break;

        StartCoroutine(selectRegion(m_SpecialRegionUnlocked, true));
        enableComponents(false);
        yield return new WaitForSeconds(SPECIAL_SHOW_TIME);
        StartCoroutine(deselectRegion());
        yield return new WaitForSeconds(0.5f);
        enableComponents(true);
    }

    /// <summary>
    /// Turns every PolygonCollider2D under this menu on or off, which is how taps are blocked
    /// during the special show and while the confirm dialog is open.
    /// </summary>
    void enableComponents(bool isTrue) {
        PolygonCollider2D[] colliders = gameObject.GetComponentsInChildren<PolygonCollider2D>();
        foreach (PolygonCollider2D item in colliders) {
            item.enabled = isTrue;
        }
    }

	/// <summary>
	/// Escape steps back one level: closes an open region map, else closes the confirm dialog, else
	/// asks to exit to the main menu.
	/// </summary>
	void Update() {
		if (Input.GetKeyUp(KeyCode.Escape)) {
			if (m_ButtonBack.activeInHierarchy) {
				StartCoroutine(deselectRegion());
			} else if (m_ConfirmMenu.Visible) {
				m_ConfirmMenu.hideWithAction();
			} else {
				mainMenuAction();
			}
		}
	}
	
	/// <summary>
	/// A second tap on the already selected level starts it. The selection call after it still
	/// runs.
	/// </summary>
	void levelAction(Transform level) {
		if (m_selectedLevel == level) {
			this.startGameAction();
		}
		this.selectLevel(level);
	}

	/// <summary>
	/// Used by the level button handlers from setLevelButton. It behaves like the one-argument form
	/// and also refreshes the level info panel.
	/// </summary>
	void levelAction(Transform level, LevelButton levelButton, LevelManager.LevelData levelData) {
		if (m_selectedLevel == level) {
			this.startGameAction();
		}
        this.selectLevel(level);
        this.showLevelInfo(levelButton, levelData);
    }
    /// <summary>
    /// Handler for locked special levels. The level becomes the selection and its info is shown,
    /// but Play is made unclickable (and hidden in the CE menu). It also skips the selected frame
    /// that selectLevel sets.
    /// </summary>
    void SpecialLevelAction(Transform level, LevelButton levelButton, LevelManager.LevelData levelData) {
        this.deselectLevel(m_selectedLevel);
        m_selectedLevel = level;
        m_levelIndicator.Target = level.gameObject;
        m_ButtonPlay.GetComponent<GuiBehavior>().Clickable = false;
        if (CEMenu)
            m_ButtonPlay.SetActive(false);
        this.showLevelInfo(levelButton, levelData);
    }
	
	/// <summary>
	/// First tap on a region shows its info, and a second tap on the same region opens its map.
	/// Either way it becomes the highlighted region.
	/// </summary>
	void regionAction(Region region) {
		if (m_selectedRegion == region) {
			StartCoroutine(selectRegion(region, false));
		} else {
            ShowRegionInfo(region);
		}
		this.selectLocalRegion(region);
	}
	
	/// <summary>
	/// Ignored while the dialog is already open. Map colliders stay off until the dialog's hide
	/// action turns them back on.
	/// </summary>
	void mainMenuAction() {
		if (m_ConfirmMenu.Visible) {
			return;
		}
		GuiBehavior.MouseDelegate action = (o) => {LoadingMenu.LoadLevel("mainMenu");};
        GuiBehavior.MouseDelegate hideAction = (o) => { enableComponents(true); };
		m_ConfirmMenu.setConfirmMenu(Singleton<LangManager>.Instance.GetText("areYouSureYouWantToExitToMenuSimple"), action, hideAction);
        enableComponents(false);

		m_ConfirmMenu.show();
	}
	
	/// <summary>
	/// Loads the selected level by id. For example, "levelBtnc02" loads scene "c02". The first x01
	/// start plays the CE intro cutscene instead, and b05 sends players without the full version to
	/// the paywall.
	/// </summary>
	void startGameAction() {
		if (m_selectedLevel == null)
			return;
		string lvlName = m_selectedLevel.name;
		lvlName = lvlName.Replace("levelBtn", string.Empty);

        if (lvlName == "x01" && Singleton<SaveManager>.Instance.ProfileData.CEIntroViewed == false) {
            Singleton<SaveManager>.Instance.ProfileData.CEIntroViewed = true;
            CutsceneMenu.PlayCutscene("CutCEIntro");
        } else if (lvlName == "b05" && !SaveManager.IsFullVersion) {
            LoadingMenu.LoadLevel("paywall");
        } else {
            LoadingMenu.LoadLevel(lvlName);
        }
	}
    void guideAction() {
    }
	void villaAction() {
		LoadingMenu.LoadLevel("villaMenu");
	}
	/// <summary>
	/// Picks the trophy scene that matches the current menu mode.
	/// </summary>
	void trophiesAction() {
        if (CEMenu)
            LoadingMenu.LoadLevel("CEtrophyMenu");
        else
            LoadingMenu.LoadLevel("trophyMenu");
	}
	
	/// <summary>
	/// Clears the previous highlight before setting frame 2 on the new region, then enables Select
	/// region.
	/// </summary>
	void selectLocalRegion(Region region) {
		this.deselectLocalRegion(m_selectedRegion);
		region.Button.GetComponent<GuiBehavior>().FrameGlobal = 2;
		m_selectedRegion = region;
		m_levelIndicator.Target = region.Button.gameObject;
		region.Button.SetActive(true);
		m_ButtonSelectRegion.GetComponent<GuiBehavior>().Clickable = true;
	}
	
	/// <summary>
	/// Resets whichever region is stored in m_selectedRegion back to the normal, over and click
	/// frames 0/1/2. It does nothing when none is stored.
	/// </summary>
	void deselectLocalRegion(Region region) {
		if (m_selectedRegion == null) {
			return;
		}
		GuiBehavior guib = m_selectedRegion.Button.GetComponent<GuiBehavior>();
		guib.FrameGlobal = 0;
        guib.FrameNormal = 0;
        guib.FrameMouseOver = 1;
        guib.FrameMouseClick = 2;
		m_selectedRegion = null;
	}

	/// <summary>
	/// Only one level is highlighted at a time. The new one gets frame 2, becomes the indicator
	/// target, and enables Play.
	/// </summary>
	void selectLevel(Transform level) {
		this.deselectLevel(m_selectedLevel);
		GuiBehavior guib = level.GetComponent<GuiBehavior>();
		guib.FrameGlobal = 2;
		m_selectedLevel = level;
		m_levelIndicator.Target = level.gameObject;
		level.gameObject.SetActive(true);
		m_ButtonPlay.GetComponent<GuiBehavior>().Clickable = true;
        if (CEMenu)
            m_ButtonPlay.SetActive(true);
	}

	/// <summary>
	/// Clears the reward flag and resets frames on the currently stored selection. Buttons whose
	/// FrameNormal is 3 keep their frames.
	/// </summary>
	void deselectLevel(Transform level) {
		if (m_selectedLevel == null) {
			return;
		}
        LevelReward rew = m_selectedLevel.GetComponentInChildren<LevelReward>();
        if (rew != null)
            rew.Flagged = false;
        GuiBehavior guib = m_selectedLevel.GetComponent<GuiBehavior>();
        if (guib.FrameNormal != 3) {
            guib.FrameGlobal = 0;
            guib.FrameNormal = 0;
            guib.FrameMouseOver = 1;
            guib.FrameMouseClick = 2;
        }
        m_selectedLevel = null;
	}

	/// <summary>
	/// Swaps the region panel for the level panel, keyed by the button name and the level's data.
	/// </summary>
	void showLevelInfo (LevelButton button, LevelManager.LevelData levelData) {
		m_LevelInfo.gameObject.SetActive(true);
		m_RegionInfo.gameObject.SetActive(false);
		m_LevelInfo.SetLevelInfo(button.transform.name, levelData);
	}

	/// <summary>
	/// Configures one level button: click handler, region counters, visibility, special level
	/// unlocking, unlock particles, reward badges and medal frames.
	/// </summary>
	void setLevelButton(LevelButton levelButton, LevelManager.LevelData levelData) {
		GuiBehavior hud = (GuiBehavior)levelButton.GetComponent (typeof(GuiBehavior));
		FrameAssist fa = (FrameAssist)levelButton.GetComponent(typeof(FrameAssist));

		string lvlName = levelButton.name;
		lvlName = lvlName.Replace("levelBtn", string.Empty);

        // Returns before counting, so levels hidden in survey builds don't add to their region's
        // totals.
        if (SaveManager.SURVEY && !IsLevelSurvey(lvlName)) {
            levelButton.gameObject.SetActive(false);
            return;
        }


        SaveData.ProfileLevelData levelSaveData = m_PlayerData.GetLevelData (lvlName);

		GuiBehavior.MouseDelegate action = (o) => {levelAction(levelButton.transform, levelButton, levelData);};
		hud.OnMouseClick += action;
		
		DynamicFields fields = levelButton.GetComponent<DynamicFields>();
		string regionName = fields.GetValue("region").Trim();
		Region region = m_Regions.FirstOrDefault(x => x.Minimap.name == regionName);
		// Counts every level, including special ones, toward the region badge and the "[X]/[Y]"
		// text.
		region.LevelsCount++;
        if (levelSaveData.LevelCompleted) {
            region.LevelComplateCount++;
        }
		
		// Special level buttons are always visible. Unlocking them only decides which handler they
		// get.
		if (levelData.SpecialValue == "Special") {
			levelButton.gameObject.SetActive(true);
			if (!levelSaveData.LevelUnlocked) {
                bool bonusLvlAchievement = true;
                bool goldLvlAchievement = true;

				// Checks every sibling level on the same map, skipping special ones. Gold must be
				// earned on all of them, or the bonus reward on all of those that have a bonus
				// goal.
				foreach (Transform lvl in levelButton.transform.parent.transform) {
					string levelName = lvl.transform.name;
					levelName = levelName.Replace("levelBtn", string.Empty);
					LevelManager.LevelData levelItemData = m_LevelManager.GetById(levelName);
                    bool hasBonusGoal = levelItemData.BonusDesignGoal != string.Empty;
					if (levelItemData.SpecialValue == "Special")
						continue;
					SaveData.ProfileLevelData levelItemSaveData = m_PlayerData.GetLevelData(levelName);
					if (!levelItemSaveData.GoldRewardEarned) {
						goldLvlAchievement = false;
					}
                    if (hasBonusGoal && !levelItemSaveData.BonusRewardEarned) {
                        bonusLvlAchievement = false;
                    }
				}
                // For example, gold on every level but one still unlocks the special level if
                // every bonus goal was met. A gold profile always unlocks it.
                bool specialLvlUnlocked = bonusLvlAchievement || goldLvlAchievement;
                if (Singleton<SaveManager>.Instance.IsGoldProfile) {
                    specialLvlUnlocked = true;
                }
				
				// Still locked: the button shows frame 3 and its normal handler is swapped for
				// SpecialLevelAction, so Play can't start it.
				if (!specialLvlUnlocked) {
					hud.FrameGlobal = 3;
                    hud.OnMouseClick -= action;
                    GuiBehavior.MouseDelegate newAction = (o) => { SpecialLevelAction(levelButton.transform, levelButton, levelData); };
                    hud.OnMouseClick += newAction;
				} else {
					// Marked just-unlocked so the block below spawns its particles and saves on
					// this same call.
					levelSaveData.LevelUnlocked = true;
                    levelSaveData.LevelJustUnlocked = true;
					
					fields = levelButton.GetComponent<DynamicFields>();
					regionName = fields.GetValue("region").Trim();
					region = m_Regions.FirstOrDefault(x => x.Minimap.name == regionName);
                    m_SpecialRegionUnlocked = region;
				}
			}
		} else {
			levelButton.gameObject.SetActive(levelSaveData.LevelUnlocked || m_PlayerData.FullAcess);
		}
        // A just-unlocked level gets particles tied to its region, shown when that region's map
        // opens. The flag is cleared and saved so this happens once.
        if (levelSaveData.LevelJustUnlocked) {
            fields = levelButton.GetComponent<DynamicFields>();
            regionName = fields.GetValue("region").Trim();
            region = m_Regions.FirstOrDefault(x => x.Minimap.name == regionName);

			if (m_UnlockParticles == null) {
				m_UnlockParticles = new List<LevelUnlockParticles>();
			}
			GameObject go = Instantiate((Object)m_UnlockParticlesPrefab) as GameObject;
			LevelUnlockParticles up = go.GetComponent<LevelUnlockParticles>();
			m_UnlockParticles.Add(up);
			up.Region = region;
			up.Target = levelButton.gameObject;

            levelSaveData.LevelJustUnlocked = false;
            Singleton<SaveManager>.Instance.SaveProfile();
        }

        // Completed levels get a bonus badge at (15, -14) and a dev-score badge at (-15, -14)
        // relative to the button.
        if (levelSaveData.LevelCompleted) {
			if (levelSaveData.BonusRewardEarned) {
				GameObject reward = Instantiate((Object)m_LevelRewardBonusPrefab) as GameObject;
				reward.transform.parent = levelButton.transform;
				reward.transform.localPosition = new Vector3(15f, -14f);
			}
            if (levelSaveData.DevScoreBeaten) {
                GameObject reward = Instantiate((Object)m_LevelRewardDevPrefab) as GameObject;
                reward.transform.parent = levelButton.transform;
                reward.transform.localPosition = new Vector3(-15f, -14f);
            }
            if (levelSaveData.GoldRewardEarned) {
				fa.ReplaceFrames(m_GoldNode);
			} else if (levelSaveData.SilverRewardEarned) {
				fa.ReplaceFrames(m_SilverNode);
			} else {
				fa.ReplaceFrames(m_BronzeNode);
			}
		}
	}

	/// <summary>
	/// Opens a region's map over a blurred overview. Region buttons are disabled so taps can't
	/// reach the overview, and the menu buttons swap to their in-map set. With instant true the
	/// blur skips its fade and the 0.125 s wait.
	/// </summary>
	IEnumerator selectRegion(Region region, bool instant) {
        m_RegionInfo.SetActive(false);

        foreach (Region r in m_Regions) {
			r.Button.GetComponent<GuiBehavior>().enabled = false;
			r.Button.collider2D.enabled = false;
		}
		m_Blur.SetActive(true);
		Utils.FadeFromTo(m_Blur, 0f, 1f, instant ? 0f : 0.15f);
		m_BlurGlass.SetActive(true);
		// The glass overlay slides from y 968 down to 218 over 0.15 s. deselectRegion runs the
		// reverse.
		m_BlurGlass.transform.position = new Vector2(142f, 968f);
        Utils.FadeFromTo(m_BlurGlass, 1f, 0f, instant ? 0f : 0.15f);
        Utils.MoveTo(m_BlurGlass, new Vector2(142f, 218f), 0.15f);
		if (!instant) {
			yield return new WaitForSeconds(0.125f);
		}
        
		GameObject regionObject = region.Map;
		regionObject.SetActive(true);
		Utils.FadeFromTo(regionObject, 0f, 1f, instant ? 0.05f : 0f);
		m_ButtonBack.SetActive(true);
		m_ButtonPlay.SetActive(true);
		m_ButtonMainMenu.SetActive(false);
		m_ButtonSelectRegion.SetActive(false);
		m_LevelInfo.gameObject.SetActive(true);
		// Play is clickable only if the selected level is active in this map and not a locked
		// special level (FrameNormal 3). A selection hidden on another map, or one that is locked,
		// clears the info panel.
		bool levelSelected = m_selectedLevel != null && m_selectedLevel.gameObject.activeInHierarchy && m_selectedLevel.GetComponent<GuiBehavior>().FrameNormal != 3;
        m_ButtonPlay.GetComponent<GuiBehavior>().Clickable = levelSelected;
		if (!levelSelected) {
			m_LevelInfo.ClearContent();
		}
		
		m_CurrentRegion = region;
        // The indicator stays on the selected level only if that level is visible in this map.
        if (m_selectedLevel != null && m_selectedLevel.gameObject.activeInHierarchy) {
            m_levelIndicator.Target = m_selectedLevel.gameObject;
        } else {
            m_levelIndicator.Target = null;
        }
		
		foreach (GameObject go in m_MapGlows) {
			go.SetActive(false);
		}

        // Hides all pending unlock particles, then plays this region's entry, if any, once.
        if (m_UnlockParticles != null) {
            foreach (var item in m_UnlockParticles) {
                item.SetActive(false);
            }
            LevelUnlockParticles p = m_UnlockParticles.Find(x => x.Region == region);
            if (p) {
                p.SetActive(true);
                m_UnlockParticles.Remove(p);
            }
        }
       
        // Ambient sound switches to the one named after the map, with a 2 second transition.
        Singleton<AudioManager>.Instance.SetAmbient("g_ambient_" + region.Map.name, 2f);
		Singleton<AudioManager>.Instance.PlayFX("mm_screen_show");
	}

	/// <summary>
	/// Closes the open map and returns to the overview. The map fades for 0.1 s, the blur starts
	/// fading 0.075 s later, and then the region buttons are enabled again.
	/// </summary>
	IEnumerator deselectRegion() {      
        
        m_ButtonMainMenu.SetActive(true);
		m_ButtonBack.SetActive(false);
		m_ButtonPlay.SetActive(false);
		m_ButtonSelectRegion.SetActive(true);
		m_LevelInfo.gameObject.SetActive(false);
		// Restores the normal, over and click frames 0/1/2 on the region that was open.
		GuiBehavior guib = m_CurrentRegion.Button.GetComponent<GuiBehavior>();
		guib.FrameGlobal = 0;
		guib.FrameNormal = 0;
		guib.FrameMouseOver = 1;
		guib.FrameMouseClick = 2;
		if (m_CurrentRegion != null) {
			Utils.FadeFromTo(m_CurrentRegion.Map, 1f, 0f, 0.1f);
		}
		yield return new WaitForSeconds(0.075f);
		Utils.FadeFromTo(m_Blur, 1f, 0f, 0.15f);
		Region[] regions = m_Regions;
		for (int i = 0; i < regions.Length; i++) {
			Region r = regions[i];
			r.Button.GetComponent<GuiBehavior>().enabled = true;
			r.Button.collider2D.enabled = true;
		}
        m_BlurGlass.transform.position = new Vector2(142f, 218f);
        Utils.MoveTo(m_BlurGlass, new Vector2(142f, 968f), 0.15f); 
        Utils.FadeFromTo(m_BlurGlass, 0f, 1f, 0.15f);
		// If a level is still selected, its region becomes the highlighted region again, with its
		// info panel and selected frame.
		if (m_selectedLevel != null) {
			string regionName = m_selectedLevel.GetComponent<DynamicFields>().GetValue("region").Trim();
			Region region = m_Regions.FirstOrDefault(x => x.Minimap.name == regionName);
			m_levelIndicator.Target = region.Button.gameObject;
			m_selectedRegion = region;
            ShowRegionInfo(region);

			GuiBehavior guib2 = region.Button.GetComponent<GuiBehavior>();
			guib2.FrameGlobal = 2;
			guib2.FrameNormal = 0;
			guib2.FrameMouseOver = 1;
			guib2.FrameMouseClick = 2;
		}
		m_CurrentRegion.Map.SetActive(false);
		m_CurrentRegion = null;
		foreach (GameObject go2 in m_MapGlows) {
			go2.SetActive(true);
		}
        // On the overview, the first memorial entry with no region and the first entry whose name
        // contains "memorial" each get to play once.
        if (m_UnlockParticles != null) {
            foreach (var item in m_UnlockParticles) {
                item.SetActive(false);
            }
            LevelUnlockParticles p = m_UnlockParticles.Find(x => x.Region == null);
            if (p) {
                p.SetActive(true);
                m_UnlockParticles.Remove(p);
            }
            p = m_UnlockParticles.Find(x => x.name.Contains("memorial"));
            if (p) {
                p.SetActive(true);
                m_UnlockParticles.Remove(p);
            }
        }
		Singleton<AudioManager>.Instance.SetAmbient("mm_ambient", 2f);
		Singleton<AudioManager>.Instance.PlayFX("mm_screen_show");
	}
	
	#region Helpers

    /// <summary>
    /// Survey builds use all "a" levels and b01 to b04. For example, "b03" parses to 3 and is
    /// included, "b05" parses to 5 and is excluded, and c, d and e levels are excluded. Any id
    /// containing "a" matches first.
    /// </summary>
    bool IsLevelSurvey(string levelId) {
        if (levelId.Contains("a")) {
            return true;
        }
        if (levelId.Contains("c") || levelId.Contains("d") || levelId.Contains("e")) {
            return false;
        }
        if (levelId.Contains("b")) {
            int lvlId = 11;
            levelId = levelId.Replace("b", string.Empty);
            // TryParse writes 0 when parsing fails, so such an id is treated as a survey level.
            int.TryParse(levelId, out lvlId);

            if (lvlId > 4) {
                return false;
            } else
                return true;
        }
        return false;
    }
    /// <summary>
    /// Survey builds hide these three regions; every other region name is allowed.
    /// </summary>
    bool IsRegionSurvey(string regName) {
        if (regName == "Greece" || regName == "Hamburg" || regName == "Wales") {
            return false;
        }
        return true;
    }
	/// <summary>
	/// Gives the text the current language's TextMeshPro font and that font's material, so glyphs
	/// and material match.
	/// </summary>
	void LocalizeFont (TextMeshPro txtMsh) {
		txtMsh.font = Singleton<LangManager>.Instance.LocalTMProFont;
		txtMsh.fontSharedMaterial = Singleton<LangManager>.Instance.LocalTMProFont.material;
    }
    #endregion
}
