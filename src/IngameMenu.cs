/*
 * Builds and drives the in-game HUD and its menus for one level. Start instantiates the resource
 * frame bar, goal menu, tooltip, indicator, menus, clock and score from prefabs, and parses the
 * current level's goal strings. It then defers InitializeGoals, which lays out the goals and opens
 * either the intro dialogue or the briefing. The show/OnHidden method pairs switch shared state
 * around each menu: Time.timeScale, ObjectBase.IgnoreCollisionsOnObjects, MenuVisible, and whether
 * the menu button, bonus menu and goal buttons are enabled. SpawnResourceIndicators launches one
 * coroutine per non-zero resource change, and each coroutine floats, fades and destroys a text
 * image.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Gui system that handles clock, score, resources, goals
/// menu for level briefing and summary menu.
/// </summary>
public class IngameMenu : MonoBehaviour
{
    // Top left corners
    public Object m_ResFramePrefab;
    // Position of top left corner of resource frames bar [center aligned]
    public Vector2 m_ResFramesPosition = new Vector2(0.0f, 0.0f);
    /// <summary>
    /// Prefabs instantiated once in Start. A null prefab skips that element, and its field stays
    /// null.
    /// </summary>
    public Object m_CostTooltipPrefab;
    public Object m_IndicatorPrefab;
    public Object m_ChoiceMenuPrefab;
    public Object m_GoalMenuPrefab;
    public Object m_MobileGoalMenuPrefab;
    public Object m_GoalPrefab;
    public Vector2 m_GoalsOffset = new Vector2(0.0f, 0.0f);

    // Left
    public Object m_ClockPrefab;

    // Mid
    public Object m_ScorePrefab;

    /// <summary>
    /// Prefab to use when spawning the indicators of achieved resources.
    /// </summary>
    public GameObject m_ResourceImage;

    public GameObject m_ChainTickPrefab;

    // Center
    public Object m_BriefingMenuPrefab;
    public Object m_DialogueMenuPrefab;
    public Object m_SummaryMenuPrefab;
    public Object m_StoryMenuPrefab;
    public Object m_IngameSubtitlesPrefab;
    public Object m_MenuButtonPrefab;
    public Object m_TutorialPrefab;
    public Object m_BonusMenuPrefab;
    public Object m_TrophyPrefab;

    // VFX for showing goals have been achieved
    public Object m_GoalEffectPrefab;
    public Object m_GoalStarsPrefab;
    public Object m_FireworksPrefab;
    public Object m_finishButtonForeworksPrefab;
    public Object m_UpgradeBigFxPrefab;
    public Object m_UpgradeFxPrefab;
    public Object m_finishButtonPrefab;
    public Object m_ProgressBarPrefab;
    public Object m_PathIndicatorPrefab;

    // fade
    public Object m_FadeObjectPrefab;

    // Distance in y and speed of gain resource text moving up
    public float m_SpawnResDist;

    /// <summary>
    /// Seconds for each phase of a floating resource indicator, shared by both spawn coroutines.
    /// The upward move lasts the sum of all three.
    /// </summary>
    public float m_SpawnResFadeIn;
    public float m_SpawnResVisible;
    public float m_SpawnResFadeOut;

    /// <summary>
    /// Seconds that showSummaryMenu waits between saving the summary and showing the summary menu.
    /// </summary>
    public float m_SummaryMenuFadeInDelay;

    /// <summary>
    /// Horizontal shift that LumiaGUICorrection adds to or subtracts from the stored default
    /// offsets.
    /// </summary>
    public float m_LumiaOffset;

    /// <summary>
    /// Responsive offsets read in Start, so LumiaGUICorrection can always rebuild from the
    /// originals instead of adding the shift repeatedly. The goal menu one is read only when mobile
    /// goals are used, and otherwise keeps its zero default.
    /// </summary>
    private Vector2 m_MenuButtonDefaultRspOffset;
    private Vector2 m_ClockDefaultRspOffset;
    private Vector2 m_GoalMenuDefaultRspOffset;
    private Vector2 m_ScoreDefaultRspOffset;

    private ScreenOrientation m_LastScreenOrientation;

    private CostTooltip m_CostTooltip;
    private Indicator m_Indicator;

    private GoalMenu m_GoalMenu;
    private Clock m_Clock;
    private Score m_Score;
    /// <summary>
    /// Goals parsed from the current level in Start, in the order the level lists them.
    /// AreGoalsCompleted and GetGoalsCompletedCount read their Completed flags.
    /// </summary>
    private List<Goal> m_Goals;
    private ChoiceMenu m_ChoiceMenu;
    private BriefingMenu m_BriefingMenu;
    private DialogueMenu m_DialogueMenu;
    private SummaryMenu m_SummaryMenu;
    private StoryMenu m_StoryMenu;
    private IngameSubtitles m_IngameSubtitles;
    private MenuButton m_MenuButton;
    private Camera m_MainCamera;
    private Camera m_GuiCamera;
    private Tutorial m_Tutorial;
    private BonusMenu m_BonusMenu;
    private IngameTrophy m_Trophy;

    /// <summary>
    /// Guide button whose collider is turned off while the briefing shows and back on when it
    /// hides. It is only touched when non-null.
    /// </summary>
    private GuiBehavior m_GuideButtonBeh;

    /// <summary>
    /// Indicators from SpawnResourceIndicatorImpl that are still on screen, used to stop two of
    /// them landing on the same position. It is created on first use.
    /// </summary>
    private List<GameObject> m_ResourceIndicators;

    /// <summary>
    /// Cache for Instance. It is filled lazily by tag lookup and cleared in OnDestroy.
    /// </summary>
    private static IngameMenu m_Instance;

    /// <summary>
    /// Finish button created by ShowFinishButton, which its own click handler destroys.
    /// </summary>
    private GameObject m_FinishButton;

    /// <summary>
    /// Gets a value indicating whether the ingame menu is visible.
    /// </summary>
    public bool MenuVisible { get; set; }

    /// <summary>
    /// Only Awake assigns this, resetting it to false.
    /// </summary>
    public bool SummaryFinished { get; set; }

    public BriefingMenu BriefingMenu
    {
        get
        {
            return m_BriefingMenu;
        }
    }

    public SummaryMenu SummaryMenu
    {
        get
        {
            return m_SummaryMenu;
        }
    }

    public MenuButton MenuButton
    {
        get
        {
            return m_MenuButton;
        }
    }

    public CostTooltip Tooltip
    {
        get
        {
            return m_CostTooltip;
        }
    }

    public Indicator Indicator
    {
        get
        {
            return m_Indicator;
        }
    }

    public ChoiceMenu ChoiceMenu
    {
        get
        {
            return m_ChoiceMenu;
        }
    }

    public Clock Clock
    {
        get
        {
            return m_Clock;
        }
    }

    public Score Score
    {
        get
        {
            return m_Score;
        }
    }

    public IngameTrophy IngameTrophy
    {
        get
        {
            return m_Trophy;
        }
    }

    /// <summary>
    /// Gets a list of ingame goals
    /// </summary>
    public List<Goal> Goals
    {
        get
        {
            return m_Goals;
        }
    }

    /// <summary>
    /// Gets the ingame goal menu.
    /// </summary>
    public GoalMenu GoalMenu
    {
        get
        {
            return m_GoalMenu;
        }
    }
    // the status variable for fireworks to prevent them from being triggered multiple times when the user opens the mobile goals
    private bool m_fireworksTriggered;
    /// <summary>
    /// Set to true by TriggerFireworks and reset to false by InterruptSummaryCoroutine. It is
    /// public so other code can read or clear the flag.
    /// </summary>
    public bool FireworksTriggered
    {
        get
        {
            return m_fireworksTriggered;
        }
        set
        {
            m_fireworksTriggered = value;
        }
    }

    /// <summary>
    /// Delegates to the dialogue menu, so it requires Start to have created m_DialogueMenu.
    /// </summary>
    public bool IsDialogueMenuActive
    {
        get
        {
            return m_DialogueMenu.IsDialogueActive;
        }
    }

    /// <summary>
    /// Returns the cached component, or looks up the object tagged IngameMenu when the cache is
    /// empty. It returns null if no such object exists, and in that case the lookup is repeated on
    /// every access.
    /// </summary>
    public static IngameMenu Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject go = GameObject.FindWithTag("IngameMenu");
                if (go != null)
                {
                    m_Instance = go.GetComponent<IngameMenu>();
                }
            }

            return m_Instance;
        }
    }

    /// <summary>
    /// Runs before Start, so the time scale and flags are reset before any menu is created. It
    /// requires an object tagged GuiCamera that has a Camera component.
    /// </summary>
    private void Awake()
    {
        // For some odd reason the Time.timeScale is sometimes not reverted even after
        // the GameWorld is destroyed. Because the Level selection don't get destroyed
        // we need to set the Time.timeScale to a 1.0f in this scene
        Time.timeScale = 1.0f;
        MenuVisible = false;
        SummaryFinished = false;
        m_fireworksTriggered = false;
        m_MainCamera = Camera.main;
        m_GuiCamera = GameObject.FindWithTag("GuiCamera").GetComponent<Camera>();
    }

    /// <summary>
    /// Order matters: the resource manager is initialised before any frames are registered, and
    /// every field that InitializeGoals needs is assigned before it is invoked below.
    /// </summary>
    private void Start()
    {
        // Initialize the list of current resources shown in the bookmark
        ResourceManager resMgr = Singleton<ResourceManager>.Instance;
        resMgr.Initialize();

        // Frames are created, registered and laid out left to right in this order, and each frame
        // stores its enum value as an int.
        ResourceType[] values = { ResourceType.Tool, ResourceType.Seed, ResourceType.Wood, ResourceType.Rock };

        float totalResFrameWidth = 0.0f;
        List<GuiBehavior> listResFrameBeh = new List<GuiBehavior>();
        if (m_ResFramePrefab != null)
        {
            foreach (ResourceType value in values)
            {
                GuiBehavior curResFrameBeh = null;
                ResFrame curResFrame = null;

                GameObject resFrameObj = Instantiate(m_ResFramePrefab) as GameObject;
                curResFrameBeh = resFrameObj.GetComponent<GuiBehavior>();
                curResFrame = resFrameObj.GetComponent<ResFrame>();

                // A frame without a GuiBehavior is left out of the layout, but it is still
                // registered with the resource manager.
                if (curResFrameBeh != null)
                {
                    curResFrame.ResourceFrame = (int)value;

                    // Needed for position
                    totalResFrameWidth += (curResFrameBeh.renderer as SpriteRenderer).bounds.size.x;
                    listResFrameBeh.Add(curResFrameBeh);
                }

                resMgr.InitializeResource(value, curResFrame);
            }
        }

        // Centres the frames around m_ResFramesPosition.x minus offsetX, using their average width
        // as spacing. For example, with four frames of width 2, the total is 8 and gap is 1. The
        // formula reduces to gap*(2i+1) - 4, giving -3, -1, 1, 3 before the position and offset
        // are added.
        float gap = totalResFrameWidth * 0.5f / listResFrameBeh.Count;
        float offsetX = 3.0f;

        for (int i = 0; i < listResFrameBeh.Count; i++)
        {
            GuiBehavior resFrameBeh = listResFrameBeh[i];

            resFrameBeh.transform.position = new Vector3(gap * 2 * (i + 1) - gap - totalResFrameWidth * 0.5f + m_ResFramesPosition.x - offsetX,
                                                         m_ResFramesPosition.y,
                                                         resFrameBeh.transform.position.z);
        }

        // Mobile goals use a separate prefab, and only that variant records its default responsive
        // offset.
        if (MobileUtils.UseMobileGoals)
        {
            if (m_MobileGoalMenuPrefab != null)
            {
                m_GoalMenu = (Instantiate(m_MobileGoalMenuPrefab) as GameObject).GetComponent<GoalMenu>();
                m_GoalMenuDefaultRspOffset = m_GoalMenu.transform.gameObject.GetComponent<GuiResponsive>().Offset;
            }
        }
        else
        {
            if (m_GoalMenuPrefab != null)
            {
                m_GoalMenu = (Instantiate(m_GoalMenuPrefab) as GameObject).GetComponent<GoalMenu>();
            }
        }

        if (m_CostTooltipPrefab != null)
        {
            m_CostTooltip = (Instantiate(m_CostTooltipPrefab) as GameObject).GetComponent<CostTooltip>();
        }

        if (m_IndicatorPrefab != null)
        {
            m_Indicator = (Instantiate(m_IndicatorPrefab) as GameObject).GetComponent<Indicator>();
        }

        if (m_ChoiceMenuPrefab != null)
        {
            m_ChoiceMenu = (Instantiate(m_ChoiceMenuPrefab) as GameObject).GetComponent<ChoiceMenu>();
        }

        if (m_DialogueMenuPrefab != null)
        {
            m_DialogueMenu = (Instantiate(m_DialogueMenuPrefab) as GameObject).GetComponentInChildren<DialogueMenu>();
        }

        if (m_BriefingMenuPrefab != null)
        {
            m_BriefingMenu = (Instantiate(m_BriefingMenuPrefab) as GameObject).GetComponentInChildren<BriefingMenu>();
        }

        if (m_SummaryMenuPrefab != null)
        {
            m_SummaryMenu = (Instantiate(m_SummaryMenuPrefab) as GameObject).GetComponentInChildren<SummaryMenu>();
        }

        if (m_StoryMenuPrefab != null)
        {
            m_StoryMenu = (Instantiate(m_StoryMenuPrefab) as GameObject).GetComponentInChildren<StoryMenu>();
        }

        if (m_IngameSubtitlesPrefab != null)
        {
            m_IngameSubtitles = (Instantiate(m_IngameSubtitlesPrefab) as GameObject).GetComponentInChildren<IngameSubtitles>();
        }

        if (m_MenuButtonPrefab != null)
        {
            m_MenuButton = (Instantiate(m_MenuButtonPrefab) as GameObject).GetComponentInChildren<MenuButton>();
            m_MenuButtonDefaultRspOffset = m_MenuButton.GetComponent<GuiResponsive>().Offset;
        }

        if (m_TutorialPrefab != null)
        {
            m_Tutorial = (Instantiate(m_TutorialPrefab) as GameObject).GetComponentInChildren<Tutorial>();
        }

        if (m_BonusMenuPrefab != null)
        {
            m_BonusMenu = (Instantiate(m_BonusMenuPrefab) as GameObject).GetComponentInChildren<BonusMenu>();
        }

        if (m_PathIndicatorPrefab != null)
        {
            (Instantiate(m_PathIndicatorPrefab) as GameObject).GetComponentInChildren<PathIndicator>();
        }

        if (m_TrophyPrefab != null)
        {
            m_Trophy = (Instantiate(m_TrophyPrefab) as GameObject).GetComponentInChildren<IngameTrophy>();
        }

        LevelManager.LevelData curLevel = Singleton<LevelManager>.Instance.CurrentLevel;
        m_Goals = new List<Goal>();
        // Each goal string is split on spaces. Strings with fewer than three tokens are skipped,
        // and tokens after the third are ignored. The third token goes through Utils.ToInt with 0
        // as its second argument.
        for (int i = 0; i < curLevel.Goal.Length; ++i)
        {
            string[] data = curLevel.Goal[i].Split(' ');

            if (data.Length < 3)
            {
                continue;
            }

            Goal goal = (Instantiate(m_GoalPrefab) as GameObject).GetComponent<Goal>();

            if (goal == null)
            {
                continue;
            }

            goal.Initialize(data[0], data[1], Utils.ToInt(data[2], 0));
            m_Goals.Add(goal);
        }

        // Deferred instead of called inline, so it runs only after Start has returned and all the
        // menus above exist.
        Invoke("InitializeGoals", 0.0f);
        if (m_ClockPrefab != null)
        {
            m_Clock = (Instantiate(m_ClockPrefab) as GameObject).GetComponent<Clock>();
            m_ClockDefaultRspOffset = m_Clock.GetComponent<GuiResponsive>().Offset;
        }

        if (m_ScorePrefab != null)
        {
            m_Score = (Instantiate(m_ScorePrefab) as GameObject).GetComponent<Score>();
            m_ScoreDefaultRspOffset = m_Score.GetComponent<GuiResponsive>().Offset;
        }

        // Keeps the goal menu's count and title in step with goal changes. OnDestroy removes the
        // binding.
        Singleton<EventManager>.Instance.Bind(GameEvent.GoalUpdated, this, param => GoalUpdated());

        if (Singleton<SaveManager>.Instance.IsGoldProfile)
        {
            // Extra component added only for the gold profile.
            gameObject.AddComponent<DebugMenu>();
        }

        Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
        // Clears input state so a press left over from before this scene is not read as in-game
        // input.
        Input.ResetInputAxes();
    }

    /// <summary>
    /// Escape is acted on only while a dialogue is running, and then skips it. OnEscPressed does
    /// the same without checking a key.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape) && m_DialogueMenu.IsDialogueActive)
        {
            m_DialogueMenu.SkipAction();
        }
    }

    /// <summary>
    /// In Portrait, it moves only the menu button left by m_LumiaOffset and restores the others. In
    /// LandscapeLeft, it moves the goal menu, clock and score right and restores the menu button.
    /// Any other orientation leaves every offset unchanged. It requires all four elements to exist.
    /// </summary>
    public void LumiaGUICorrection()
    {
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            m_MenuButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_MenuButtonDefaultRspOffset.x - m_LumiaOffset, m_MenuButtonDefaultRspOffset.y);
            m_GoalMenu.GetComponent<GuiResponsive>().Offset = new Vector2(m_GoalMenuDefaultRspOffset.x, m_GoalMenuDefaultRspOffset.y);
            m_Clock.GetComponent<GuiResponsive>().Offset = new Vector2(m_ClockDefaultRspOffset.x, m_ClockDefaultRspOffset.y);
            m_Score.GetComponent<GuiResponsive>().Offset = new Vector2(m_ScoreDefaultRspOffset.x, m_ScoreDefaultRspOffset.y);
        }
        else if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            m_GoalMenu.GetComponent<GuiResponsive>().Offset = new Vector2(m_GoalMenuDefaultRspOffset.x + m_LumiaOffset, m_GoalMenuDefaultRspOffset.y);
            m_Clock.GetComponent<GuiResponsive>().Offset = new Vector2(m_ClockDefaultRspOffset.x + m_LumiaOffset, m_ClockDefaultRspOffset.y);
            m_MenuButton.GetComponent<GuiResponsive>().Offset = new Vector2(m_MenuButtonDefaultRspOffset.x, m_MenuButtonDefaultRspOffset.y);
            m_Score.GetComponent<GuiResponsive>().Offset = new Vector2(m_ScoreDefaultRspOffset.x + m_LumiaOffset, m_ScoreDefaultRspOffset.y);
        }
    }

    private void OnDestroy()
    {
        if (m_Instance == this)
        {
            m_Instance = null;
        }

        if ((bool)Singleton<EventManager>.Instance)
        {
            Singleton<EventManager>.Instance.Unbind(this);
        }
    }

    /// <summary>
    /// Event handler for GameEvent.GoalUpdated. The completed count is pushed only for mobile
    /// goals, and the title flag reflects whether every goal is done.
    /// </summary>
    private void GoalUpdated()
    {
        if (m_GoalMenu != null)
        {
            if (MobileUtils.UseMobileGoals)
            {
                m_GoalMenu.AccomplishedGoalsCount = GetGoalsCompletedCount();
            }

            m_GoalMenu.GoalTitleActive = AreGoalsCompleted();
        }
    }

    /// <summary>
    /// With mobile goals, the goal menu and all goal renderers are hidden, and clicking the menu
    /// opens the briefing instead. Otherwise, goals are parented under the goal menu and laid out
    /// left to right. Either way, the level then starts with the intro dialogue if it has one, or
    /// else with the briefing.
    /// </summary>
    private void InitializeGoals()
    {
        if (MobileUtils.UseMobileGoals)
        {
            m_GoalMenu.renderer.enabled = false;
            m_GoalMenu.AccomplishedGoalsCount = 0;
            m_GoalMenu.GoalCount = m_Goals.Count();
            m_GoalMenu.OnMouseClick = o =>
            {
                showBriefingMenu();
            };

            foreach (Goal goal in m_Goals)
            {
                Renderer[] renderers = goal.GetComponentsInChildren<Renderer>();
                foreach (Renderer renderer in renderers)
                {
                    renderer.enabled = false;
                }
            }
        }
        else
        {
            GuiResponsive resp = m_GoalMenu.GetComponent<GuiResponsive>();
            // Starts at the left edge of the responsive view plus m_GoalsOffset. Each goal's
            // UpdatePosition returns the amount to advance x for the next goal.
            Vector2 curPos = new Vector2(m_GoalsOffset.x - resp.HalfViewWidth, m_GoalsOffset.y);
            foreach (Goal goal in m_Goals)
            {
                goal.transform.parent = m_GoalMenu.transform;
                curPos.x += goal.UpdatePosition(new Vector2(curPos.x, curPos.y));
            }
        }

        // The briefing menu is not given the goals in the scene named QATestScene.
        if (Application.loadedLevelName != "QATestScene")
        {
            m_BriefingMenu.initGoals(m_Goals);
        }

        if (Singleton<LevelManager>.Instance.CurrentLevel.IntroDialogue != string.Empty)
        {
            m_DialogueMenu.PlayDialogue(Singleton<LevelManager>.Instance.CurrentLevel.IntroDialogue);
        }
        else
        {
            // Passing true lets the first briefing keep the game running instead of setting
            // Time.timeScale to 0.
            showBriefingMenu(true);
        }
    }

    /// <summary>
    /// Pauses the game world before the dialogue starts.
    /// </summary>
    public void TriggerDialogue(string dialogue)
    {
        GameWorld.Instance.Pause();
        m_DialogueMenu.PlayDialogue(dialogue);
    }

    /// <summary>
    /// Spawn an indicator of the resource achieved.
    /// </summary>
    public void SpawnResourceIndicators(GameObject target, int[] values, int[] valuesSpecial, bool reverse = false, bool positive = true)
    {
        // The first pass counts how many entries will be shown. Each shown entry then decrements
        // counter, so offsets run from (counter-1)*width down to 0. For example, values {2,0,-1,3}
        // with positive true gives counter 2. Index 0 is placed at width*1 and index 3 at width*0,
        // so earlier entries sit higher.
        float indicatorWidth = 0.0f;
        int counter = 0;
        int bonus = 0;


        if (positive)
        {
            if ((values != null))
            {
                counter += values.Count(x => x > 0);
            }

            if (valuesSpecial != null)
            {
                counter += valuesSpecial.Count(x => x > 0);
            }
        }
        else
        {
            if ((values != null))
            {
                counter += values.Count(x => x < 0);
            }

            if (valuesSpecial != null)
            {
                counter += valuesSpecial.Count(x => x < 0);
            }
        }

        // Spacing is 1.6 times the prefab's half-width, which is 0.8 of its full width.
        if (m_ResourceImage.renderer != null)
        {
            indicatorWidth = m_ResourceImage.renderer.bounds.extents.x * 1.6f;
        }

        if (values != null)
        {
            for (int i = 0; i < values.Length; ++i)
            {
                if (values[i] == 0)
                {
                    // Don't show resources accomplished when 0
                    continue;
                }

                if (positive && values[i] < 0)
                {
                    continue;
                }

                if (!positive && values[i] > 0)
                {
                    continue;
                }

                // The bonus adds one only to positive amounts, and only when reverse is false,
                // because the reverse branch ignores it.
                if (BonusMenu.AddOneRes && values[i] > 0)
                {
                    bonus = 1;
                }
                else
                {
                    bonus = 0;
                }

                --counter;
                StartCoroutine(SpawnResourceIndicatorImpl(target, (ResourceType)i, reverse ? -values[i] : values[i] + bonus, indicatorWidth * counter));

            }
        }

        if (valuesSpecial != null)
        {
            for (int i = 0; i < valuesSpecial.Length; ++i)
            {
                if (valuesSpecial[i] == 0)
                {
                    // Don't show resources accomplished when 0
                    continue;
                }

                if (positive && valuesSpecial[i] < 0)
                {
                    continue;
                }

                if (!positive && valuesSpecial[i] > 0)
                {
                    continue;
                }

                // The doubled coin value is written back into the caller's valuesSpecial array,
                // not just into the displayed number.
                if (i == (int)SpecialResourceType.Coin && BonusMenu.DoubleCoins == true)
                {
                    valuesSpecial[i] *= 2;
                }

                --counter;
                // Special indicators share the same counter, so they continue stacking below the
                // ordinary ones.
                StartCoroutine(SpawnSpecialResourceIndicatorImpl(target, (SpecialResourceType)i, reverse ? -valuesSpecial[i] : valuesSpecial[i], indicatorWidth * counter));
            }
        }
    }

    /// <summary>
    /// The timeline is: fade in over m_SpawnResFadeIn while MoveUp starts; wait for fade-in plus
    /// visible time; fade out; wait for m_SpawnResFadeOut; then unregister and destroy. For
    /// example, with 0.2, 1.0 and 0.3, the object exists for 1.5 seconds. WaitForSeconds uses
    /// scaled time, so the sequence stalls while Time.timeScale is 0.
    /// </summary>
    private IEnumerator SpawnResourceIndicatorImpl(GameObject target, ResourceType type, int value, float offset)
    {
        if (m_ResourceIndicators == null)
        {
            m_ResourceIndicators = new List<GameObject>();
        }

        GameObject obj = Instantiate(m_ResourceImage) as GameObject;
        TMPro.TextMeshPro[] labels = obj.GetComponentsInChildren<TMPro.TextMeshPro>();
        foreach (TMPro.TextMeshPro label in labels)
        {
            // Positive values get a '+'. Zero and negative values get a space, and negatives keep
            // their own minus sign from ToString.
            label.text = (value > 0 ? '+' : ' ') + value.ToString();
        }

        obj.GetComponent<ResourceImage>().ResourceType = type;
        Vector3 position = target.transform.position;
        obj.transform.parent = transform;
        position.y += offset;
        obj.transform.position = position;

        // An exact position match against a live indicator lifts the new one by its own height.
        // Each match applies the same lift from the original position, so the lifts do not add up.
        foreach (GameObject other in m_ResourceIndicators)
        {
            if (other.transform.position == obj.transform.position)
            {
                obj.transform.position = position + new Vector3(0.0f, obj.renderer.bounds.size.y, 0.0f);
            }
        }

        m_ResourceIndicators.Add(obj);

        Utils.LeanFadeTo(obj, 1.0f, m_SpawnResFadeIn, true, true, LeanTweenType.linear);
        ResourceImage resImage = obj.GetComponent<ResourceImage>();
        resImage.seconds = m_SpawnResFadeIn + m_SpawnResVisible + m_SpawnResFadeOut;
        resImage.startpos = obj.transform.position;
        resImage.to  = obj.transform.position + new Vector3(0, m_SpawnResDist, 0);
        resImage.endpos = obj.transform.position + new Vector3(0, m_SpawnResDist, 0);
        StartCoroutine(resImage.MoveUp());
        yield return new WaitForSeconds(m_SpawnResFadeIn + m_SpawnResVisible);

        Utils.LeanFadeTo(obj, 0.0f, m_SpawnResFadeOut, true, true,
                         LeanTweenType.linear);
        yield return new WaitForSeconds(m_SpawnResFadeOut);
        m_ResourceIndicators.Remove(obj);
        DestroyImmediate(obj);
    }

    /// <summary>
    /// Follows the same fade and move timeline as the ordinary indicator. This indicator starts 20
    /// units higher, is not added to m_ResourceIndicators, and so is never lifted to avoid overlap.
    /// </summary>
    private IEnumerator SpawnSpecialResourceIndicatorImpl(GameObject target, SpecialResourceType type, int value, float offset)
    {
        GameObject obj = Instantiate(m_ResourceImage) as GameObject;
        TMPro.TextMeshPro[] labels = obj.GetComponentsInChildren<TMPro.TextMeshPro>();
        foreach (TMPro.TextMeshPro label in labels)
        {
            if (type == SpecialResourceType.Time)
            {
                // Time amounts are formatted as a time string instead of a plain number.
                label.text = (value > 0 ? '+' : ' ') + Utils.TimeToString(System.Convert.ToSingle(value));
            }
            else
            {
                label.text = (value > 0 ? '+' : ' ') + value.ToString();
            }
        }

        obj.GetComponent<ResourceImage>().SpecialResourceType = type;
        Vector3 position = target.transform.position;
        position.y += (offset + 20);
        obj.transform.position = position;
        obj.transform.parent = transform;

        Utils.LeanFadeTo(obj, 1.0f, m_SpawnResFadeIn, true, true, LeanTweenType.linear);
        ResourceImage resImage = obj.GetComponent<ResourceImage>();
        resImage.seconds = m_SpawnResFadeIn + m_SpawnResVisible + m_SpawnResFadeOut;
        resImage.startpos = obj.transform.position;
        resImage.to = obj.transform.position + new Vector3(0, m_SpawnResDist, 0);
        resImage.endpos = obj.transform.position + new Vector3(0, m_SpawnResDist, 0);
        StartCoroutine(resImage.MoveUp());
        yield return new WaitForSeconds(m_SpawnResFadeIn + m_SpawnResVisible);

        Utils.LeanFadeTo(obj, 0.0f, m_SpawnResFadeOut, true, true,
                         LeanTweenType.linear);
        yield return new WaitForSeconds(m_SpawnResFadeOut);
        DestroyImmediate(obj);
    }
    /// <summary>
    /// Sets Time.timeScale to 1 only when a tutorial exists and has not been shown. In every other
    /// case it leaves the current time scale as it is.
    /// </summary>
    public void resumeGame()
    {
        if (Tutorial.Instance != null && !Tutorial.Instance.Shown)
        {
            Time.timeScale = 1.0f;
        }
    }


    /// <summary>
    /// Does nothing once the level is finished. The first showing keeps time running through
    /// resumeGame, and later showings pause with Time.timeScale 0. OnHiddenBriefingMenu undoes the
    /// input and button changes made here.
    /// </summary>
    public void showBriefingMenu(bool isFirstTime = false)
    {
        // Do not show the briefing menu if level is finished
        if (GameWorld.Instance.IsLevelFinished)
        {
            return;
        }

        if (isFirstTime)
        {
            resumeGame();
        }
        else
        {
            Time.timeScale = 0.0f;
        }

        ObjectBase.IgnoreCollisionsOnObjects = true;

        m_MenuButton.Activate = false;
        m_BonusMenu.EnableComponents(false);
        EnableGoalButtons(false);

        MenuVisible = true;
        m_BriefingMenu.show();

        if (m_GuideButtonBeh != null)
        {
            m_GuideButtonBeh.collider2D.enabled = false;
        }
    }

    /// <summary>
    /// Show Van/Finish dialoge on level finish
    /// </summary>
    public void ShowOutroDialogue()
    {
        // The level is marked finished before the dialogue starts. If there is no outro dialogue,
        // the finish handling that would follow the dialogue runs at once.
        GameWorld.Instance.SetLevelFinished = true;
        if (Singleton<LevelManager>.Instance.CurrentLevel.OutroDialogue != string.Empty)
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.OutroDialogue, null);
            m_DialogueMenu.PlayDialogue(Singleton<LevelManager>.Instance.CurrentLevel.OutroDialogue);
        }
        else
        {
            GameWorld.Instance.OnLevelFinishedAfterDialoguePart();
        }
    }

    /// <summary>
    /// Looks for an object named Van, then Van1, and places the button 8 units to its left. If
    /// neither object exists, the method cannot continue. Clicking the button hides the tutorial,
    /// starts the outro and destroys the button.
    /// </summary>
    public void ShowFinishButton()
    {
        // Instantiate the finish button near the van
        GameObject theVan = GameObject.Find("Van");
        if (theVan == null)
        {
            theVan = GameObject.Find("Van1");
        }

        Vector3 finishButtonPosition = theVan.transform.position;
        finishButtonPosition.x -= 8.0f;

        if (m_finishButtonPrefab != null)
        {
            m_FinishButton = Instantiate(m_finishButtonPrefab) as GameObject;
            m_FinishButton.transform.position = finishButtonPosition;
            m_FinishButton.GetComponentInChildren<GuiBehavior>().OnMouseClick = o =>
            {

                Tutorial.Instance.HideTutorial();
                ShowOutroDialogue();
                Destroy(m_FinishButton);
            };
        }

        if (m_finishButtonForeworksPrefab != null)
        {
            // Looping is turned off, so the fireworks play once.
            ParticleSystem fireworks = (Instantiate(m_finishButtonForeworksPrefab, finishButtonPosition, Quaternion.identity) as GameObject).GetComponent<ParticleSystem>();
            fireworks.loop = false;
        }



        theVan.GetComponent<Van>().OnFinishButtonAppeared();
        // Only level ID a01 also notifies the tutorial.
        if(Singleton<LevelManager>.Instance.LevelID == "a01")
        {
            Tutorial.Instance.OnFinishButtonAppeared();
        }

    }

    /// <summary>
    /// Trigger the fireworks effect. Needed boolean to avoid the animation from being triggered as the mobile goals is opened
    /// </summary>
    private void TriggerFireworks()
    {
        // Consecutive pairs are x,y positions, and the loop uses the first seven pairs. The flag
        // is set first so the fireworks are not started again.
        int[] pos = { 300, -200, -200, -200, 0, -200, -150, 0, -350, 200, 0, 300, 350, 150 };

        m_fireworksTriggered = true;

        for (int i = 0; i < 7; ++i)
        {
            GameObject fireworks = Instantiate(m_FireworksPrefab, new Vector3(pos[i * 2], pos[i * 2 + 1], 1.0f), Quaternion.identity) as GameObject;
            StartCoroutine(Utils.PlayEffect(fireworks.GetComponentInChildren<ParticleSystem>(), false));
        }
    }

    /// <summary>
    /// Runs as a coroutine, started by name in ShowSummaryWithCoroutine. Everything before the wait
    /// happens at once, including saving the summary. The wait uses scaled time, so it ends only
    /// while Time.timeScale is above 0. After the wait, the menu button is disabled and the summary
    /// menu's show coroutine starts on that menu's own component.
    /// </summary>
    public IEnumerator showSummaryMenu()
    {
        Debug.Log("now level has ended");
        showSubtitle(IngameSubtitles.SubtitleType.LevelCompleted, true);
        ObjectBase.IgnoreCollisionsOnObjects = true;
        m_BonusMenu.EnableComponents(false);
        EnableGoalButtons(false);

        MenuVisible = true;

        TriggerFireworks();

        m_SummaryMenu.prepareAndSaveSummary();

        yield return new WaitForSeconds(m_SummaryMenuFadeInDelay);
        
        m_MenuButton.Activate = false;
        m_IngameSubtitles.hide();
        m_SummaryMenu.StartCoroutine("show");
    }

    /// <summary>
    /// Stopping by name works only because ShowSummaryWithCoroutine starts the coroutine with its
    /// string name. It then runs the post-delay steps at once and clears the fireworks flag.
    /// </summary>
    private void InterruptSummaryCoroutine()
    {
        StopCoroutine("showSummaryMenu");

        m_fireworksTriggered = false;

        m_MenuButton.Activate = false;
        m_IngameSubtitles.hide();
        m_SummaryMenu.StartCoroutine("show");
    }

    public void ShowSummaryWithCoroutine()
    {
        StartCoroutine("showSummaryMenu");
    }

    /// <summary>
    /// Pauses the game with Time.timeScale 0 and blocks object collisions. OnHiddenStoryMenu
    /// restores both.
    /// </summary>
    public void showStoryMenu(string triggerStory)
    {
        m_StoryMenu.show(triggerStory);
        m_MenuButton.Activate = false;
        m_BonusMenu.EnableComponents(false);
        EnableGoalButtons(false);

        MenuVisible = true;
        ObjectBase.IgnoreCollisionsOnObjects = true;
        Time.timeScale = 0.0f;
    }

    public void showSubtitle(IngameSubtitles.SubtitleType type, bool notAProblem = false)
    {
        m_IngameSubtitles.show(type, notAProblem);
    }

    public void showSubtitleWithResources(ObjectBase obj, IngameSubtitles.SubtitleType type, bool notAProblem = false)
    {
        m_IngameSubtitles.showWithResources(obj, type, notAProblem);
    }

    public void hideSubtitles()
    {
        m_IngameSubtitles.hide();
    }

    /// <summary>
    /// Collisions are re-enabled only while some goal is incomplete, and through the tutorial when
    /// the tutorial is blocking. The HUD controls are enabled again in every case.
    /// </summary>
    public void OnHiddenStoryMenu()
    {
        resumeGame();
        if (!AreGoalsCompleted())
        {
            if (Tutorial.Instance.IsBlocking)
            {
                Tutorial.Instance.UnlockTutorialObjects();
            }
            else
            {
                ObjectBase.IgnoreCollisionsOnObjects = false;
            }
        }

        m_MenuButton.Activate = true;
        m_BonusMenu.EnableComponents(true);
        EnableGoalButtons(true);

        MenuVisible = false;
    }

    /// <summary>
    /// If the level has started, this behaves like closing the story menu. It also re-enables
    /// thief-mode field collisions, and it enables collisions when all goals are done. If the level
    /// has not started, it shows the click-to-start subtitle, re-enables collisions unless the
    /// tutorial comes first, and plays a goal effect on each desktop goal and on the bonus goal.
    /// </summary>
    public void OnHiddenBriefingMenu()
    {
        resumeGame();
        if (GameWorld.Instance.IsLevelStarted)
        {
            if (!AreGoalsCompleted())
            {
                if (Tutorial.Instance.IsBlocking)
                {
                    Tutorial.Instance.UnlockTutorialObjects();
                }
                else
                {
                    ObjectBase.IgnoreCollisionsOnObjects = false;
                    if(GameWorld.Instance.ThiefMode)
                    {
                        FieldThiefMode[] fields = (FieldThiefMode[])GameObject.FindObjectsOfType(typeof(FieldThiefMode));
                        foreach(FieldThiefMode f in fields)
                        {
                            f.IgnoreCollisionsOnField = false;
                        }
                    }
                }
            }
            else
            {
                ObjectBase.IgnoreCollisionsOnObjects = false;
            }
        }
        else
        {
            showSubtitle(IngameSubtitles.SubtitleType.ClickToStart, true);
            if (!m_Tutorial.TutorialFirst)
            {

                ObjectBase.IgnoreCollisionsOnObjects = false;
                if (GameWorld.Instance.ThiefMode)
                {
                    FieldThiefMode[] fields = (FieldThiefMode[])GameObject.FindObjectsOfType(typeof(FieldThiefMode));
                    foreach (FieldThiefMode f in fields)
                    {
                        f.IgnoreCollisionsOnField = false;
                    }
                }
            }

            if (!MobileUtils.UseMobileGoals && m_GoalEffectPrefab != null)
            {
                foreach (Goal goal in m_Goals)
                {
                    GameObject go = Instantiate(m_GoalEffectPrefab) as GameObject;
                    goal.PlayGoalEffect(go.GetComponentInChildren<ParticleSystem>());
                }

                if (m_GoalMenu.m_GoalBonus != null)
                {
                    GameObject go = Instantiate(m_GoalEffectPrefab) as GameObject;
                    m_GoalMenu.m_GoalBonus.PlayGoalEffect(go.GetComponentInChildren<ParticleSystem>());
                }
            }
        }

        m_MenuButton.Activate = true;
        m_BonusMenu.EnableComponents(true);
        EnableGoalButtons(true);

        MenuVisible = false;

        if (m_GuideButtonBeh != null)
        {
            m_GuideButtonBeh.collider2D.enabled = true;
        }
    }

    /// <summary>
    /// A null list counts as not completed, but an empty list counts as completed because no goal
    /// fails the check.
    /// </summary>
    public bool AreGoalsCompleted()
    {
        if (m_Goals == null)
        {
            return false;
        }
        else
        {
            for (int i = 0; i < m_Goals.Count; ++i)
            {
                if (!m_Goals[i].Completed)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Returns 0 for a null list. Otherwise it counts the goals whose Completed flag is set.
    /// </summary>
    public int GetGoalsCompletedCount()
    {
        if (m_Goals == null)
        {
            return 0;
        }
        else
        {
            int count = 0;

            for (int i = 0; i < m_Goals.Count; ++i)
            {
                if (m_Goals[i].Completed)
                    count++;
            }
            return count;
        }
    }

    /// <summary>
    /// Has an effect only for the mobile goal menu. The desktop layout has no goal buttons to
    /// toggle.
    /// </summary>
    public void EnableGoalButtons(bool isTrue)
    {
        if (MobileUtils.UseMobileGoals)
        {
            m_GoalMenu.EnableButtons = isTrue;
        }
    }

    /// <summary>
    /// Same effect as the Escape check in Update, for callers that handle the key themselves.
    /// </summary>
    public void OnEscPressed()
    {
        if (m_DialogueMenu.IsDialogueActive)
        {
            m_DialogueMenu.SkipAction();
        }
    }
}
