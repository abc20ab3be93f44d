/*
 * Drives the main menu scene. Awake creates the popup menus from prefabs, then walks this object's
 * direct children by name to localize, wire or hide each button and to choose the logo and
 * start-button frames. Start links the popups to one another and redraws the villa backdrop from
 * the stored upgrade levels. Input is gated by turning child colliders off whenever a popup opens;
 * the matching close path (OnCreditsClosed, OnSettingsChanged, OnPlayerProfileSelected or a
 * confirm delegate) turns them back on. Update sends Escape to the topmost open popup and
 * otherwise opens the quit prompt.
 */
using UnityEngine;
using System.Linq;
using TMPro;

public class MainMenu : MonoBehaviour
{
    #region Editor
    public Object m_ConfirmMenuPrefab;
    public Object m_PlayerListPrefab;
    public Object m_PlayerCreateMenuPrefab;
    public Object m_SettingsMenuPrefab;
    public Object m_MobileSettingsMenuPrefab;
    public Object m_StandaloneSettingMenuPrefab;
    public Object m_CreditsMenuPrefab;
    public Object m_MessageMenuPrefab;
    public Transform m_LogoSE;
    public Transform m_LogoCE;
    /// <summary>
    /// Frames handed to the start button's FrameAssist once the full game is owned, both in Awake
    /// and in ChangeToFull.
    /// </summary>
    public Sprite[] m_PlayFull;
    #endregion
    #region private_fields
    private MessageMenu m_MessageMenu = null;
    private ConfirmMenu m_ConfirmMenu = null;
    /// <summary>
    /// A second ConfirmMenu from the same prefab, so the continue-level prompt and the quit prompt
    /// each keep their own message and delegates.
    /// </summary>
    private ConfirmMenu m_ContinueLevelMenu = null;
    private string m_QuitMessage;
    private string m_ContinueLevelMessage;
    private string m_WelcomeMessageTemplate;
    private TextMeshPro m_WelcomeMessageObj;
    private PlayerList m_PlayerList;
    private PlayerCreateMenu m_PlayerCreateMenu;
    private SettingsMenu m_SettingsMenu;
    private VillaMenu m_VillaMenu;
    private CreditsMenu m_CreditsMenu;
    private GameObject m_UnlockNowBtn;
    private GameObject m_RestoreBtn;
    private GameObject m_VersionLabel;
    /// <summary>
    /// Set only after the more-games page opens; Update polls it and restores input once the promo
    /// UI is no longer active.
    /// </summary>
    private bool m_IsInputBlocked;
    /// <summary>
    /// Mirrors the last value given to enableComponents; Escape opens the quit prompt only while
    /// this is true, so it never stacks on a popup that disabled input.
    /// </summary>
    private bool m_ComponentsEnabled = true;
    private FrameAssist m_PlayAssist;
    private GuiResponsive m_StartButtonRsp, m_SettingsButtonRsp, m_CreditsButtonRsp, m_ExtrasButtonRsp;
    /// <summary>
    /// Relative resource path; Awake prefixes it with the localization folder and may add "_small"
    /// before the mmlogo child loads it.
    /// </summary>
    private string m_LogoPath = "/Img/EX_logo_local";
    #endregion

    #region lifeCycle
    /// <summary>
    /// Static, so it outlives reloads of this scene and the social login in SetWelcomeMessage runs
    /// at most once per process.
    /// </summary>
    private static bool s_SignShown = false;
    void Awake()
    {
        SaveManager smInst = Singleton<SaveManager>.Instance;
        AudioManager aInst = Singleton<AudioManager>.Instance;

        //Fix for timeScale staying non basic at Main menu, when game play exit.
        Time.timeScale = 1f;

        // Runs before the settings prefab choice below, which reads MobileUtils.UseMobileGoals.
        MobileUtils.CheckMobileDevice();

        LangManager lng = Singleton<LangManager>.Instance;
        // The logo path must be finished before the child loop, because the mmlogo case loads the
        // sprite from it.
        m_LogoPath = lng.LocalizationFolder + m_LogoPath;
        // Example: a 480-pixel-high screen loads "<folder>/Img/EX_logo_local_small"; a
        // 481-pixel-high screen loads the path without the suffix.
        if (Screen.height <= 480)
        {
            m_LogoPath += "_small";
        }
        // Both confirm menus need this prefab; without it they stay null, and the quit and
        // continue prompts fail when used.
        if (m_ConfirmMenuPrefab != null)
        {
            m_ConfirmMenu = (Instantiate(m_ConfirmMenuPrefab) as GameObject).GetComponentInChildren<ConfirmMenu>();
            m_ContinueLevelMenu = (Instantiate(m_ConfirmMenuPrefab) as GameObject).GetComponentInChildren<ConfirmMenu>();
        }
        if (m_PlayerCreateMenuPrefab != null)
        {
            m_PlayerCreateMenu = (Instantiate(m_PlayerCreateMenuPrefab) as GameObject).GetComponentInChildren<PlayerCreateMenu>();
        }
        if (m_PlayerListPrefab != null)
        {
            // Unlike the other popups, PlayerList is read from the spawned root object itself and
            // not from its children.
            m_PlayerList = (Instantiate(m_PlayerListPrefab) as GameObject).GetComponent<PlayerList>();
        }
        // Desktop builds use the standard settings prefab. Mobile builds prefer the mobile prefab
        // and fall back to the standard one when no mobile prefab is assigned.
        if (!MobileUtils.UseMobileGoals)
        {
            if (m_SettingsMenuPrefab != null)
            {
                m_SettingsMenu = (Instantiate(m_SettingsMenuPrefab) as GameObject).GetComponentInChildren<SettingsMenu>();
                m_SettingsMenu.MainMenu = this;
            }
        }
        else
        {
            if (m_MobileSettingsMenuPrefab != null)
            {
                m_SettingsMenu = (Instantiate(m_MobileSettingsMenuPrefab) as GameObject).GetComponentInChildren<SettingsMenu>();
                m_SettingsMenu.MainMenu = this;
            }
            else
            {
                if (m_SettingsMenuPrefab != null)
                {
                    m_SettingsMenu = (Instantiate(m_SettingsMenuPrefab) as GameObject).GetComponentInChildren<SettingsMenu>();
                    m_SettingsMenu.MainMenu = this;
                }
            }

        }

        if (m_CreditsMenuPrefab != null)
        {
            m_CreditsMenu = (Instantiate(m_CreditsMenuPrefab) as GameObject).GetComponent<CreditsMenu>();
            m_CreditsMenu.MainMenu = this;
        }

        // Only direct children are matched, by exact name; a child whose name is not listed is
        // left as the scene has it.
        foreach (Transform child in gameObject.transform)
        {
            switch (child.name)
            {
                case "mmExtrasButton":
                    // The extras button exists only in CE builds; otherwise its renderer and
                    // object are both switched off.
                    if (SaveManager.CE)
                    {
                        child.GetComponentInChildren<TextMeshPro>().text = lng.GetText("mmExtrasButton");
                        child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                        {
                            VillaGui.StopAllWaterSFX();
                            LoadingMenu.LoadLevel("CElevelMenu", string.Empty);
                        };
                        m_ExtrasButtonRsp = child.GetComponent<GuiResponsive>();
                    }
                    else
                    {
                        child.renderer.enabled = false;
                        child.gameObject.SetActive(false);
                    }
                    break;
                case "mmQuitButton":
                    child.GetComponentInChildren<TextMeshPro>().text = lng.GetText("mmQuitButton");
                    child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnQuitButtonClicked();
                    };
                    // The quit button is wired but then hidden, so in practice the quit prompt is
                    // reached through Escape in Update.
                    child.gameObject.SetActive(false);
                    break;
                case "mmChangePlayerButton":
                    child.GetComponentInChildren<TextMeshPro>().text = lng.GetText("mmChangePlayerButton");
                    child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnChangePlayerButtonClicked();
                    };
                    GuiResponsive change_player_rsp = child.GetComponent<GuiResponsive>();
                    // Moves the change-player button by -88 on the GuiResponsive y offset; the
                    // mmBoard case applies the same shift below.
                    change_player_rsp.Offset = new Vector2(change_player_rsp.Offset.x, change_player_rsp.Offset.y - 88);
                    break;
                case "mmOptionsButton":
                    child.GetComponentInChildren<TextMeshPro>().text = lng.GetText("mmOptionsButton");
                    m_SettingsButtonRsp = child.GetComponent<GuiResponsive>();
                    child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnOptionsButtonClicked();
                    };
                    break;
                case "mmCreditsButton":
                    child.GetComponentInChildren<TextMeshPro>().text = lng.GetText("mmCreditsButton");
                    m_CreditsButtonRsp = child.GetComponent<GuiResponsive>();
                    child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnCreditsButtonClicked();
                    };
                    break;

                case "mmStartButton":
                    child.GetComponentInChildren<TextMeshPro>().text = lng.GetText("mmStartButton");
                    // m_PlayAssist and m_UnlockNowBtn are read after the loop, so the scene must
                    // contain mmStartButton and mmUnlockNowButton children.
                    m_PlayAssist = child.GetComponent<FrameAssist>();
                    m_StartButtonRsp = child.GetComponent<GuiResponsive>();
                    child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnStartButtonClicked();
                    };
                    break;
                case "mmUnlockNowButton":
                    m_UnlockNowBtn = child.gameObject;
                    // Every direct child that has a TextMeshPro gets the paywall text, with its
                    // line breaks kept.
                    foreach (Transform child_child in m_UnlockNowBtn.transform)
                    {
                        TextMeshPro text = child_child.GetComponent<TextMeshPro>();
                        if (text != null)
                        {
                            text.text = lng.GetTextWithNewLines("paywallUnlock");
                        }
                    }
                    m_UnlockNowBtn.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnUnlockNowClicked();
                    };
                    break;
                case "mmBoard":
                    // FindChild looks up the welcome label under the board; SetWelcomeMessage
                    // later fills it from the template stored next.
                    m_WelcomeMessageObj = child.FindChild("mmWelcome").transform.GetComponentInChildren<TextMeshPro>();
                    m_WelcomeMessageTemplate = lng.GetText("mainWelcome");
                    GuiResponsive change_rsp_menu = child.GetComponent<GuiResponsive>();
                    change_rsp_menu.Offset = new Vector2(change_rsp_menu.Offset.x, change_rsp_menu.Offset.y - 88);
                    break;
                case "mmAMPromoButton":

                    child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnPromoButtonClicked();
                    };
                    break;
                case "mmAMMoreGamesButton":

                    child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnMoreGamesButtonClicked();
                    };
                    break;
                case "mmlogo":
                    child.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(m_LogoPath);
                    break;
                case "mmAMRateMe":
                    child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                    {
                        OnRateMeButtonClicked();
                    };
                    break;
                case "mmGameCenterButton":
                    // The Game Center button is always hidden, so OnGameCenterClick is never wired
                    // here.
                    child.gameObject.SetActive(false);
                    break;
                case "mmGameCircleButton":
                    // The social buttons show only for the matching store: GameCircle on Amazon,
                    // the two Google buttons on Google; any other platform hides all three.
                    if (Singleton<SocialManager>.Instance.IsAmazon)
                    {
                        child.gameObject.SetActive(true);
                        child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                        {
                            OnGameCircleClick();
                        };
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                    break;
                case "mmGoogleAchievementsButton":
                    if (Singleton<SocialManager>.Instance.IsGoogle)
                    {
                        child.gameObject.SetActive(true);
                        child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                        {
                            OnGoogleAchievementsClick();
                        };
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                    break;
                case "mmGoogleLeaderboardsButton":
                    if (Singleton<SocialManager>.Instance.IsGoogle)
                    {
                        child.gameObject.SetActive(true);
                        child.GetComponent<GuiBehavior>().OnMouseClick = (GuiBehavior g) =>
                        {
                            OnGoogleLeaderboardsClick();
                        };
                    }
                    else
                    {
                        child.gameObject.SetActive(false);
                    }
                    break;
            }

        }
        // GameObject.Find returns only active objects, so villaUpgrades must be active when Awake
        // runs.
        m_VillaMenu = GameObject.Find("villaUpgrades").GetComponent<VillaMenu>();
        m_QuitMessage = lng.GetTextWithNewLines("areYouSureYouWantToExitGame");
        m_ContinueLevelMessage = lng.GetTextWithNewLines("doYouWantToContinueLevel");

        if (m_MessageMenuPrefab != null)
        {
            m_MessageMenu = (Instantiate(m_MessageMenuPrefab) as GameObject).GetComponentInChildren<MessageMenu>();
        }

        // Owning the full game hides the unlock button and swaps the start button frames, the same
        // steps as ChangeToFull.
        if (!Singleton<SparkPromoManager>.Instance.IsFullgamePurchased)
        {
            m_UnlockNowBtn.SetActive(true);
        }
        else
        {
            m_PlayAssist.ReplaceFrames(m_PlayFull);
            m_UnlockNowBtn.SetActive(false);
        }

        if (m_RestoreBtn != null)
        {
            m_RestoreBtn.SetActive(false);
        }

    }

    // Use this for initialization
    void Start()
    {
        // Cross-links are set in Start, after every Awake has run, so the popups created above
        // already exist and can reference each other.
        m_PlayerList.MainMenu = this;
        m_PlayerList.PlayerCreateMenu = m_PlayerCreateMenu;
        m_PlayerList.ConfirmMenu = m_ConfirmMenu;
        m_PlayerCreateMenu.MainMenu = this;
        m_PlayerCreateMenu.PlayerList = m_PlayerList;
        m_SettingsMenu.MainMenu = this;
        // Music and ambient tracks are started with a fade time so that they blend in instead of
        // cutting in.
        Singleton<AudioManager>.Instance.PlayFX("mm_menu_show", 1.0f);
        Singleton<AudioManager>.Instance.SetMusic("mm_music", 1, 1.0f);
        Singleton<AudioManager>.Instance.SetAmbient("mm_ambient", 2.0f);
        SetWelcomeMessage();
        LangManager.Instance.SetLocalizedTMProFonts();
        // Each villa element first fades to its own stored level; the two extension passes after
        // it then overwrite the dependent pieces with levels taken from the base house.
        UpdateVillaElements();
        SetExtensionRoof();
        SetExtensionHouse();
        SetFountainWater();
        SetWeddingStuff();

        // A profile flagged as broken is removed here; the message's OK then reruns
        // SetWelcomeMessage for whichever player ends up current.
        if (SaveManager.ShowProfileFixWarning)
        {
            ShowProfileCoruptedMessage();
        }
    }

    /// <summary>
    /// Called once the full game is bought while the menu is open; it gives the same result as the
    /// purchased branch in Awake.
    /// </summary>
    public void ChangeToFull()
    {
        m_PlayAssist.ReplaceFrames(m_PlayFull);
        m_UnlockNowBtn.SetActive(false);
    }

    public void OnSameProfileName()
    {
        if (m_MessageMenu != null)
        {
            m_MessageMenu.setMessage(
                Singleton<LangManager>.Instance.GetTextWithNewLines("profileNotUnique"),
                (GuiBehavior gui) => { return; });
            m_MessageMenu.show();
        }
    }

    public void ShowProfileCoruptedMessage()
    {
        if (m_MessageMenu != null)
        {
            // Clearing the flag first means the message appears only once, even if the menu loads
            // again.
            SaveManager.ShowProfileFixWarning = false;

            m_MessageMenu.setMessage(
                Singleton<LangManager>.Instance.GetTextWithNewLines("profileDeleted"),
                (GuiBehavior gui) => { OnOkErrorClicked(); });
            m_MessageMenu.show();

            // The current player is deleted; the remaining count then chooses the new current
            // player.
            Singleton<SaveManager>.Instance.RemovePlayer(Singleton<SaveManager>.Instance.CurrentPlayer);
            int playerCount = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerCount;
            // A count of zero or below is clamped to 0, which clears the current player so
            // SetWelcomeMessage opens the first-time create menu.
            if(playerCount <=0)
            {
                playerCount = 0;
            }
            // Count n selects PlayerName n, the last filled slot: with 2 players left, PlayerName2
            // becomes current. A count above 5 matches no case and leaves the current player as it
            // is.
            switch(playerCount)
            {
                case 0:
                    {
                        playerCount = 0;
                        Singleton<SaveManager>.Instance.LocalPlayerPrefs.CurrentPlayer = string.Empty;
                        break;
                    }
                case 1:
                    {
                        Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName1;
                        break;
                    }
                case 2:
                    {
                        Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName2;
                        break;
                    }
                case 3:
                    {
                        Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName3;
                        break;
                    }
                case 4:
                    {
                        Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName4;
                        break;
                    }
                case 5:
                    {
                        Singleton<SaveManager>.Instance.CurrentPlayer = Singleton<SaveManager>.Instance.LocalPlayerPrefs.PlayerName5;
                        break;
                    }
            }
        }
    }

    public void OnOkErrorClicked()
    {
        SetWelcomeMessage();
    }

    private void Update()
    {
        // Input comes back only after the more-games promo closes; enableComponents(true) also
        // clears m_IsInputBlocked, so this runs once.
        if (m_IsInputBlocked && !Singleton<SparkPromoManager>.Instance.IsActiveUI)
        {
            enableComponents(true);
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // While credits or settings are visible, Escape does nothing here.
            if (!m_CreditsMenu.Visible && !m_SettingsMenu.Visible)
            {
                // Escape closes the topmost layer in a fixed order: promo UI, message, create
                // menu, quit confirm, player list, and only then the quit prompt.
                if (Singleton<SparkPromoManager>.Instance.IsActiveUI)
                {
                    Camera.main.GetComponent<SparkPromoCameraHelper>().Close();
                }
                else
                {
                    if (m_MessageMenu.Visable)
                    {
                        m_MessageMenu.hide();
                    }
                    else if (m_PlayerCreateMenu.IsVisible)
                    {
                        // When cancel is not clickable (such as the first-time creation), the
                        // create menu gets its own escape handler instead.
                        if (m_PlayerCreateMenu.CancelButton.Clickable)
                        {
                            m_PlayerCreateMenu.OnCancelButtonClicked();
                        }
                        else
                        {
                            m_PlayerCreateMenu.OnStartEscapeClicked();
                        }
                    }
                    else if (m_ConfirmMenu.Visible)
                    {
                        m_ConfirmMenu.hideWithAction();
                    }
                    else if (m_PlayerList.Visible)
                    {
                        // Escape on the player list runs its select action and does not simply
                        // close it.
                        m_PlayerList.SelectButtonAction();
                    }
                    else if (m_ComponentsEnabled)
                    {
                        Debug.Log("Exiting");
                        OnQuitButtonClicked();
                    }
                }

            }
        }
    }

    #endregion
    #region public_methods

    /// <summary>
    /// Input is gated by switching every child Collider2D on or off. m_IsInputBlocked, set only
    /// for the more-games page, lets Update restore input after the promo UI closes.
    /// </summary>
    private void enableComponents(bool isTrue)
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so hidden
        // buttons keep their collider state; it also includes a collider on this object.
        Collider2D[] components = gameObject.GetComponentsInChildren<Collider2D>();

        foreach (Collider2D c in components)
        {
            c.enabled = isTrue;
        }

        // Always cleared here, which is why OnMoreGamesButtonClicked sets the flag again after
        // calling this.
        m_IsInputBlocked = false;
        m_ComponentsEnabled = isTrue;

    }

    public void SetWelcomeMessage()
    {
        string name = Singleton<SaveManager>.Instance.LocalPlayerPrefs.CurrentPlayer;
        // No current player: the board is blanked, the first-time create menu opens and menu input
        // is blocked until a profile is chosen.
        if (name == string.Empty)
        {
            m_WelcomeMessageObj.text = string.Empty;
            m_PlayerCreateMenu.showFirstTime();
            enableComponents(false);
        }
        else
        {
            // Example: a template of "Hi [PLAYERNAME]" with current player "P1" gives "Hi P1".
            m_WelcomeMessageObj.text = m_WelcomeMessageTemplate.Replace("[PLAYERNAME]", name);
            if (!s_SignShown)
            {
                // The social login is tried only once a profile exists, and at most once per
                // process.
                SocialManager.Instance.LogIn(null);
                s_SignShown = true;
            }
        }

    }
    #endregion
    #region listener

    void OnMoreGamesButtonClicked()
    {
        SparkPromoManager.Instance.ShowMoreGames();
        enableComponents(false);
        // Must follow enableComponents(false), which resets this flag; Update then waits for the
        // promo UI to close.
        m_IsInputBlocked = true;
    }

    void OnPromoButtonClicked()
    {
        SparkPromoManager.Instance.SendNewsletter();
    }

    void OnRateMeButtonClicked()
    {
        Singleton<SparkPromoManager>.Instance.RateApp();
    }

    void OnStartButtonClicked()
    {
        // With a saved level state for the current player, a continue prompt opens. Yes loads that
        // state; no deletes it and starts as if nothing was saved.
        if (GameStateManager.Instance.PlayerStateExist(SaveManager.Instance.CurrentPlayer))
        {
            GuiBehavior.MouseDelegate d1 = (GuiBehavior o) =>
            {
                GameStateManager.Instance.Load();
            };
            GuiBehavior.MouseDelegate d2 = (GuiBehavior o) =>
            {
                GameStateManager.Instance.Delete();
                OnStartButtonClickedInternal();
            };

            m_ContinueLevelMenu.setConfirmMenu(m_ContinueLevelMessage, d1, d2);
            m_ContinueLevelMenu.show();
            // Input stays off while the continue prompt is shown; the yes and no delegates leave
            // the scene rather than re-enabling it.
            enableComponents(false);
        }
        else
        {
            OnStartButtonClickedInternal();
        }
    }

    void OnStartButtonClickedInternal()
    {
        // Water sounds started by SetFountainWater are stopped before the scene changes.
        VillaGui.StopAllWaterSFX();

        // The intro cutscene plays only once per profile: the flag is set and saved before the
        // cutscene starts, and later starts go straight to the level menu.
        if (Singleton<SaveManager>.Instance.ProfileData.IntroViewed)
        {
            LoadingMenu.LoadLevel("levelMenu", string.Empty);
        }
        else
        {
            Singleton<SaveManager>.Instance.ProfileData.IntroViewed = true;
            Singleton<SaveManager>.Instance.SaveProfile();
            CutsceneMenu.PlayCutscene("CutIntro");
        }
    }

    void OnCreditsButtonClicked()
    {
        m_CreditsMenu.Show();
        enableComponents(false);
    }

    /// <summary>
    /// Called by the credits menu when it closes; it undoes the input block set in
    /// OnCreditsButtonClicked.
    /// </summary>
    public void OnCreditsClosed()
    {
        enableComponents(true);
    }

    void OnOptionsButtonClicked()
    {
        m_SettingsMenu.show();
        enableComponents(false);
    }

    void OnQuitButtonClicked()
    {
        // Yes quits the application; no only gives menu input back, as the prompt had blocked it.
        GuiBehavior.MouseDelegate d = (GuiBehavior o) =>
        {
            Application.Quit();
        };

        GuiBehavior.MouseDelegate d2 = (GuiBehavior o) =>
        {
            enableComponents(true);
        };
        m_ConfirmMenu.setConfirmMenu(m_QuitMessage, d, d2);
        m_ConfirmMenu.show();
        enableComponents(false);
    }

    void OnQuitConfirmed()
    {
        // In SURVEY builds quitting first loads the paywall scene with QuitAfterClick set; other
        // builds quit at once.
        if (SaveManager.SURVEY)
        {
            Paywall.QuitAfterClick = true;
            LoadingMenu.LoadLevel("paywall", string.Empty);
        }
        else
        {
            Application.Quit();
        }
    }

    void OnChangePlayerButtonClicked()
    {
        m_PlayerList.show();
        enableComponents(false);
    }

    /// <summary>
    /// Called when a profile is picked in the player list; input returns, the board greeting is
    /// rebuilt and the villa redraws for that profile's upgrades.
    /// </summary>
    public void OnPlayerProfileSelected()
    {
        enableComponents(true);
        SetWelcomeMessage();
        m_VillaMenu.RefreshUpgradeScreen();
        SetExtensionRoof();
        SetExtensionHouse();
    }

    /// <summary>
    /// Called by the settings menu when it closes, undoing the block from OnOptionsButtonClicked.
    /// </summary>
    public void OnSettingsChanged()
    {
        enableComponents(true);
    }

    public void OnUnlockNowClicked()
    {
        LoadingMenu.LoadLevel("paywall", string.Empty);
    }

    /// <summary>
    /// Each roof fades to the base roof level once its building is built, and to 0 otherwise.
    /// Example: extension at 1 and villaUpHouseBaseRoof at 3 fade the extension roof to 3.
    /// </summary>
    private void SetExtensionRoof()
    {
        // Every named element must be in AllUpgrades, because FirstOrDefault returns null when
        // nothing matches and the result is used directly.
        VillaUpgradeElement extension = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpHouseExtension");
        VillaUpgradeElement roof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpExtensionRoof");
        VillaUpgradeElement garage = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpGarage");
        VillaUpgradeElement garageRoof = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpGarageRoof");

        if (extension.UpgradeLevel > 0)
        {
            roof.fadeInUpgrade(GetUpgradeLevel("villaUpHouseBaseRoof"));
        }
        else
        {
            roof.fadeInUpgrade(0);
        }

        if (garage.UpgradeLevel > 0)
        {
            garageRoof.fadeInUpgrade(GetUpgradeLevel("villaUpHouseBaseRoof"));
        }
        else
        {
            garageRoof.fadeInUpgrade(0);
        }
    }

    /// <summary>
    /// The extension, garage, second base and balcony, once built at any level, are all drawn at
    /// the base house level; unbuilt ones fade to 0.
    /// </summary>
    private void SetExtensionHouse()
    {
        VillaUpgradeElement extension = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpHouseExtension");
        VillaUpgradeElement garage = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpGarage");
        VillaUpgradeElement baseB = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpHouseBaseB");
        VillaUpgradeElement balcony = VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBalcony");


        if (extension.UpgradeLevel > 0)
        {
            extension.fadeInUpgrade(GetUpgradeLevel("villaUpHouseBase"));
        }
        else
        {
            extension.fadeInUpgrade(0);
        }

        if (garage.UpgradeLevel > 0)
        {
            garage.fadeInUpgrade(GetUpgradeLevel("villaUpHouseBase"));
        }
        else
        {
            garage.fadeInUpgrade(0);
        }

        if (baseB.UpgradeLevel > 0)
        {
            baseB.fadeInUpgrade(GetUpgradeLevel("villaUpHouseBase"));
        }
        else
        {
            baseB.fadeInUpgrade(0);
        }

        if (balcony.UpgradeLevel > 0)
        {
            balcony.fadeInUpgrade(GetUpgradeLevel("villaUpHouseBase"));
        }
        else
        {
            balcony.fadeInUpgrade(0);
        }
    }

    /// <summary>
    /// Only signs already built (level above 0) are faded to the given level; with save set they
    /// also store it. Saving level 0 makes them count as unbuilt from then on.
    /// </summary>
    private void SetAllSigns(int level, bool save = false)
    {
        if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard").UpgradeLevel > 0)
        {
            VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard").fadeInUpgrade(level);
        }

        if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags").UpgradeLevel > 0)
        {
            VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags").fadeInUpgrade(level);
        }

        if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign").UpgradeLevel > 0)
        {
            VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign").fadeInUpgrade(level);
        }

        if (save)
        {
            if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard").UpgradeLevel > 0)
            {
                VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpBillboard").UpgradeLevel = level;
            }

            if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags").UpgradeLevel > 0)
            {
                VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpFlags").UpgradeLevel = level;
            }

            if (VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign").UpgradeLevel > 0)
            {
                VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == "villaUpSmallSign").UpgradeLevel = level;
            }
        }

    }

    /// <summary>
    /// The wedding props show, and the workers hide, only when trophyRealMarried is at LEVEL3; with
    /// no profile loaded, the workers stay.
    /// </summary>
    private void SetWeddingStuff()
    {
        GameObject oWedding = GameObject.Find("villaWeddingStuff");
        GameObject oWorkers = GameObject.Find("villaWorkers");

        bool bWedding;

        if (Singleton<SaveManager>.Instance.ProfileData != null)
        {
            bWedding = Singleton<SaveManager>.Instance.ProfileData.GetTrophyLevel("trophyRealMarried") == TrophyKind.LEVEL3;
        }
        else
        {
            bWedding = false;
        }

        // Only renderers on direct children are switched; deeper descendants keep their state.
        foreach (Transform child in oWedding.transform)
        {
            if (child.renderer != null)
            {
                child.renderer.enabled = bWedding;
            }
        }

        foreach (Transform child in oWorkers.transform)
        {
            if (child.renderer != null)
            {
                child.renderer.enabled = !bWedding;
            }
        }
    }

    private void SetFountainWater()
    {
        // Any chimney level above 0 runs the fumarole particles; otherwise Clear removes live
        // particles before Pause stops new ones.
        if (GetUpgradeLevel("villaUpChimney") > 0)
        {
            GameObject fum = GameObject.Find("villaFumarole");
            fum.particleSystem.Play();
        }
        else
        {
            GameObject fum = GameObject.Find("villaFumarole");
            fum.particleSystem.Clear();
            fum.particleSystem.Pause();
        }

        // Each rockery fountain shows water and plays its sound only at exactly level 2; the pond
        // waterfall only at exactly level 1. Any other level hides the object and stops its sound.
        if (GetUpgradeLevel("villaUpRockeryA") == 2)
        {
            VillaGui.PlayWaterSFX("villaFountainWaterA");
            GameObject.Find("villaFountainWaterA").renderer.enabled = true;
        }
        else
        {
            GameObject.Find("villaFountainWaterA").renderer.enabled = false;
            VillaGui.StopWaterSFx("villaFountainWaterA");
        }

        if (GetUpgradeLevel("villaUpRockeryB") == 2)
        {
            VillaGui.PlayWaterSFX("villaFountainWaterB");
            GameObject.Find("villaFountainWaterB").renderer.enabled = true;
        }
        else
        {
            VillaGui.StopWaterSFx("villaFountainWaterB");
            GameObject.Find("villaFountainWaterB").renderer.enabled = false;
        }

        if (GetUpgradeLevel("villaUpPond") == 1)
        {
            VillaGui.PlayWaterSFX("villaWaterfall");
            GameObject.Find("villaWaterfall").renderer.enabled = true;
        }
        else
        {
            VillaGui.StopWaterSFx("villaWaterfall");
            GameObject.Find("villaWaterfall").renderer.enabled = false;
        }
    }

    private int GetUpgradeLevel(string name)
    {
        // Linear search of AllUpgrades by object name; an unknown name gives null and this line
        // throws.
        return VillaUpgradeElement.AllUpgrades.FirstOrDefault(x => x.name == name).UpgradeLevel;
    }

    private void UpdateVillaElements()
    {
        // Every element fades to its own stored level; later passes may overwrite some of them.
        foreach (var item in VillaUpgradeElement.AllUpgrades)
        {
            item.fadeInUpgrade(item.UpgradeLevel);
        }
    }
        #endregion
    #region actions

    private void OnGameCenterClick()
    {
        // A click is ignored while the social manager is still busy with an internal request.
        if (SocialManager.Instance.IsProcessingInternalRequest)
        {
            return;
        }

        SocialManager.Instance.ShowAchievementUI();
    }

    private void OnGameCircleClick()
    {
        // GameCircle and the Google achievements button both open the same achievement UI through
        // SocialManager.
        SocialManager.Instance.ShowAchievementUI();
    }

    private void OnGoogleLeaderboardsClick()
    {
        SocialManager.Instance.ShowLeaderbordUI();
    }

    private void OnGoogleAchievementsClick()
    {
        SocialManager.Instance.ShowAchievementUI();
    }
    #endregion
}
