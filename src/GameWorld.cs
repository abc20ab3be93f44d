/*
 * Holds the runtime state of the level being played and wraps it up at the end. Awake registers
 * the static Instance, turns the current level's SpecialValue into mode flags and records which
 * spawners and tanks exist. Start converts the level's time strings into seconds, sets up the
 * clock and audio, and binds the LevelStarted event to StartLevel. Update counts game time only
 * after that event and passes the remaining time to the clock. Other objects report coins, buoys,
 * score and creature spawns and deaths here; these counters gate respawn events and scared mode.
 * OnLevelFinishedAfterDialoguePart turns the gathered counts into trophies, saves the profile and
 * raises LevelFinished.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameWorld : StateBehaviour
{
    /// <summary>
    /// Set by the first GameWorld to wake, and cleared in OnDestroy only by that same object, so a
    /// second GameWorld never replaces it.
    /// </summary>
    public static GameWorld Instance = null;

    public bool TutorialOpen
    {
        get;
        set;
    }

    public bool TrophyAllowZeroTrophy
    {
        get;
        set;
    }

    /// <summary>
    /// Becomes true only in StartLevel, that is once the LevelStarted event fires; until then
    /// Update does not advance GameTime.
    /// </summary>
    public bool IsLevelStarted
    {
        get { return m_bLevelStarted; }
    }

    public bool IsLevelFinished
    {
        get { return m_bLevelFinished; }
    }

    /// <summary>
    /// Write-only counterpart of IsLevelFinished; setting it true makes Update and OnLevelFinished
    /// return at once.
    /// </summary>
    public bool SetLevelFinished
    {
        set { m_bLevelFinished = value; }
    }

    /// <summary>
    /// While true, Update stops copying TimeLeft to the clock, so the display freezes even though
    /// GameTime keeps running.
    /// </summary>
    public bool StopTime
    {
        set { m_IsTimeStopped = value; }
    }

    public bool IsScaredMode
    {
        get { return m_bScaredMode; }
    }

    public bool PiersPresent
    {
        get { return m_PiersPresent; }
        set { m_PiersPresent = value; }
    }

    public bool BurglarsPresent
    {
        get { return m_BurglarsPresent; }
        set { m_BurglarsPresent = value; }
    }

    public bool WaterTanksPresent
    {
        get { return m_WaterTanksPresent; }
    }

    /// <summary>
    /// Seconds counted since the level started. Frames with the tutorial open, with
    /// BonusMenu.TimeHalt set, or after the level has finished are not counted. The value is saved
    /// and restored with the level state.
    /// </summary>
    public float GameTime
    {
        get { return m_GameTime; }
    }

    public float ScoreNumber
    {
        get { return m_scoreNumber; }
    }

    public Demostand Demostand
    {
        get;
        set;
    }

    public DiverStand DiverStand
    {
        get;
        set;
    }

    /// <summary>
    /// Level time plus any bonus from ModifyTime, minus elapsed game time, floored at zero. With
    /// 120 s of level time, ModifyTime(30) and 100 s played, this gives 50; at 200 s played the raw
    /// -50 becomes 0.
    /// </summary>
    public float TimeLeft
    {
        get
        {
            float result = (m_LevelTime + m_TimeOffset) - m_GameTime;
            if (result < 0.0f)
            {
                return 0.0f;
            }
            return result;
        }
    }

    /// <summary>
    /// True for the ExploraMode special value and also for CoinFrenzy and ThiefMode levels, because
    /// Awake sets it in all three branches.
    /// </summary>
    public bool ExploraMode
    {
        get { return m_bExploraMode; }
    }

    public bool ThiefMode
    {
        get { return m_bThiefMode; }
    }

    public bool CoinFrenzy
    {
        get { return m_bCoinFrenzy; }
    }

    /// <summary>
    /// Computed on every read from the current level ID. Any ID beginning with a lowercase "x"
    /// counts, matching the separate x-level trophy branches in OnLevelFinishedAfterDialoguePart.
    /// </summary>
    public bool CELevel
    {
        get { return Singleton<LevelManager>.Instance.LevelID.StartsWith("x"); }
    }

    public int CoinFrenzyTotalFriends
    {
        get { return m_CoinFrenzyTotalFriends; }
        set { m_CoinFrenzyTotalFriends = value; }
    }

    public int CoinFrenzyCollectedFriends
    {
        get { return m_CoinFrenzyCollectedFriends; }
        set { m_CoinFrenzyCollectedFriends = value; }
    }

    public Worker ThiefModeWorker
    {
        get { return m_ThiefModeWorker; }
        set { m_ThiefModeWorker = value; }
    }

    public bool ExploraPuzzleSolved
    {
        get { return m_bExploraPuzzleSolved; }
        set { m_bExploraPuzzleSolved = value; }
    }

    public int ExploraIgnore
    {
        get { return m_ExploraIgnore; }
        set { m_ExploraIgnore = value; }
    }

    public int ExploraModeTrophyPuzzleCounter
    {
        get { return m_ExploraModeTrophyPuzzleCounter; }
        set { m_ExploraModeTrophyPuzzleCounter = value; }
    }

    public int ThiefModeTrophyCaughtCounter
    {
        get { return m_ThiefModeTrophyCaughtCounter; }
        set { m_ThiefModeTrophyCaughtCounter = value; }
    }

    public int TrophyStandLevelFourCount
    {
        get { return m_iTrophyStandLevelFourCount; }
        set { m_iTrophyStandLevelFourCount = value; }
    }

    public int TrophyStandCount
    {
        get { return m_iTrophyStandCount; }
        set { m_iTrophyStandCount = value; }
    }

    public bool TrophyBurglarsNothingDestroyed
    {
        get { return m_TrophyBurglarsNothingDestroyed; }
        set { m_TrophyBurglarsNothingDestroyed = value; }
    }

    public bool TrophyWatertankNeverEmpty
    {
        get { return m_TrophyWatertankNeverEmpty; }
        set { m_TrophyWatertankNeverEmpty = value; }
    }

    public bool TrophySwitchesMade
    {
        get { return m_TrophySwitchesMade; }
        set { m_TrophySwitchesMade = value; }
    }

    public int TrophySwitchesBuilt
    {
        get { return m_TrophySwitchesBuilt; }
        set { m_TrophySwitchesBuilt = value; }
    }

    public int TrophyCoinsCollected
    {
        get { return m_TrophyCoinsCollected; }
        set { m_TrophyCoinsCollected = value; }
    }

    /// <summary>
    /// Read-only. Start fills it with the number of Coin objects in the scene minus the number of
    /// CashStatue objects.
    /// </summary>
    public int TrophyAllCoinsCount
    {
        get { return m_TrophyAllCoinsCount; }
    }

    public int TrophyCoinsBuoyCollected
    {
        get { return m_TrophyCoinsBuoyCollected; }
        set { m_TrophyCoinsBuoyCollected = value; }
    }

    public int A06GateOpen
    {
        get { return m_A06GateOpen; }
        set { m_A06GateOpen = value; }
    }

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("CRITICAL ERROR: Two GameWorlds? Hello? Why?");
        }

        // The device's sleep timeout is remembered before it is set to -1, Unity's never-sleep
        // value, so OnDestroy can restore it.
        m_DefaultSleepTimeout = Screen.sleepTimeout;
        Screen.sleepTimeout = -1;

        m_bLevelFinished = false;
        m_bLevelStarted = false;
        TutorialOpen = false;
        m_IsTimeStopped = false;
        TrophyAllowZeroTrophy = false;
        m_IngameMenu = IngameMenu.Instance;

        // SpecialValue is compared exactly; any other value leaves all three mode flags false.
        if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "ExploraMode")
        {
            m_bExploraMode = true;
        }
        else if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "CoinFrenzy")
        {
            m_bCoinFrenzy = true;
            m_bExploraMode = true;
        }
        else if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "ThiefMode")
        {
            m_bThiefMode = true;
            m_bExploraMode = true;
            m_bExploraPuzzleSolved = false;
            ThiefModeTrophyCaughtCounter = 0;
            m_ExploraIgnore = 0;

            // The guard list exists only on ThiefMode levels; ThiefMode_CheckCatchToleration
            // iterates over it.
            m_ThiefModeSecurityGuards = new List<SecurityguardThiefMode>();
            GameObject[] objs = GameObject.FindGameObjectsWithTag("ThiefModeSecurityGuards");
            foreach (GameObject it in objs)
            {
                m_ThiefModeSecurityGuards.Add(it.GetComponent<SecurityguardThiefMode>());
            }
        }

        // On a level with a burglar spawner and a VandalsMaxCount of 0, the value 3 is written
        // into the shared level data. The vandal limit checks further down then use that value.
        if (FindObjectOfType<BurglarSpawner>() != null || FindObjectOfType<BurglarSpawner>() != null)
        {
            BurglarsPresent = true;
            if (Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount == 0)
            {
                Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount = 3;
            }
        }
        else
        {
            BurglarsPresent = false;
        }

        if (FindObjectOfType<WaterTank>() != null)
        {
            m_WaterTanksPresent = true;
        }
        else
        {
            m_WaterTanksPresent = false;
        }
    }

    void Start()
    {
        LevelManager.LevelData CurLevel = Singleton<LevelManager>.Instance.CurrentLevel;
        // DateTime.Parse reads the level's strings and only the time-of-day part is kept, so
        // "00:02:30" gives 150 seconds. A string that does not parse throws and stops the rest of
        // Start.
        m_LevelTime = (float)DateTime.Parse(CurLevel.Time).TimeOfDay.TotalSeconds;
        m_LevelExpertTime = (float)DateTime.Parse(CurLevel.Expert).TimeOfDay.TotalSeconds;
        m_TimeOffset = 0;

        m_IngameMenu.Clock.Initialize(m_LevelTime, m_LevelExpertTime);

        // The soundtrack number is padded to two digits, so 3 gives g_music03.
        string musicName = "g_music" + CurLevel.Soundtrack.ToString("00");
        Singleton<AudioManager>.Instance.SetMusic(musicName, 1.0f, 1.0f);

        // Ambient names are separated by spaces; repeated spaces produce no empty names.
        string[] ambientValues = CurLevel.Ambient.Split(new string[] { " " }, StringSplitOptions.RemoveEmptyEntries);
        Singleton<AudioManager>.Instance.SetAmbient(ambientValues, 2.0f);

        EventManager em = Singleton<EventManager>.Instance;
        // StartLevel runs only when the LevelStarted event fires; OnDestroy unbinds this object
        // from the EventManager.
        em.Bind(GameEvent.LevelStarted, this, (object param) => { StartLevel(); });

        Singleton<AudioManager>.Instance.PlayFX("g_level_show", 1.0f);

        // Coin total for the all-coins trophy: 12 Coin objects and 2 CashStatue objects give 10.
        // Buoys are counted by the CoinBuoy tag, not by component.
        m_TrophyAllCoinsCount = FindObjectsOfType<Coin>().Length;
        int cashStatueCount = FindObjectsOfType<CashStatue>().Length;
        if (cashStatueCount > 0)
        {
            m_TrophyAllCoinsCount -= cashStatueCount;
        }
        m_TrophyAllCoinBouyCount = GameObject.FindGameObjectsWithTag("CoinBuoy").Length;
    }

    /// <summary>
    /// Sets Unity's global time scale, which makes Time.deltaTime zero and so also stops GameTime
    /// from growing in Update.
    /// </summary>
    public void Pause()
    {
        Time.timeScale = 0.0f;
    }

    public void Play()
    {
        Time.timeScale = 1.0f;
    }

    override public string UniqueID
    {
        get { return "gameWorld"; }
    }

    /// <summary>
    /// Only elapsed time and the bonus offset are stored; the level time limits are recomputed from
    /// level data in Start.
    /// </summary>
    override public void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["gameTime"] = m_GameTime;
        ctx["timeOffset"] = m_TimeOffset;
    }

    override public void Load(StateContext ctx)
    {
        base.Load(ctx);
        m_GameTime = (float)Convert.ToDouble(ctx["gameTime"]);
        m_TimeOffset = (float)Convert.ToDouble(ctx["timeOffset"]);
    }

    /// <summary>
    /// The finished and tutorial checks come first, so nothing below them runs in those states,
    /// including the clock update and the CoinFrenzy timeout.
    /// </summary>
    void Update()
    {
        if (m_bLevelFinished)
        {
            return;
        }
        if (TutorialOpen)
        {
            return;
        }

        if (m_bLevelStarted && !BonusMenu.TimeHalt)
        {
            // Time.deltaTime is already scaled, so while paused (timeScale 0) nothing is added
            // here.
            m_GameTime += Time.deltaTime;
        }

        if (m_IngameMenu != null && m_IsTimeStopped == false)
        {
            m_IngameMenu.Clock.TimeLeft = TimeLeft;
        }

        // Releasing the secondary mouse button while more than one touch is down and the first
        // touch is moving removes the last entry from the ChainManager's chain list.
        if (Input.GetMouseButtonUp(1) && Input.touchCount > 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                Singleton<ChainManager>.Instance.RemoveLastFromChainList();
            }
        }

        if (CoinFrenzy == true)
        {
            // On CoinFrenzy levels the outro dialogue is shown on every frame while TimeLeft is
            // zero. This continues until the level is marked finished and the first check above
            // returns early.
            if (TimeLeft == 0.0f)
            {
                IngameMenu.Instance.ShowOutroDialogue();
                return;
            }
        }
    }

    /// <summary>
    /// Positive values extend the time left and negative values shorten it. The offset accumulates
    /// and is saved, and TimeLeft clamps any result below zero.
    /// </summary>
    public void ModifyTime(int timeVal)
    {
        m_TimeOffset += timeVal;
    }

    /// <summary>
    /// Only shows the finish button. The trophy and save work waits for
    /// OnLevelFinishedAfterDialoguePart, and calls made after that are ignored.
    /// </summary>
    public void OnLevelFinished()
    {
        if (m_bLevelFinished)
        {
            return;
        }

        IngameMenu.Instance.ShowFinishButton();
    }

    /// <summary>
    /// Sets the finished flag first, which stops Update and blocks OnLevelFinished. It then shows
    /// the summary, awards trophies from this level's counters, saves the profile, tells the
    /// ChainManager, and raises LevelFinished last.
    /// </summary>
    public void OnLevelFinishedAfterDialoguePart()
    {
        m_bLevelFinished = true;

        m_IngameMenu.ShowSummaryWithCoroutine();

        SocialManager sm = Singleton<SocialManager>.Instance;

        LevelManager lm = Singleton<LevelManager>.Instance;
        string levelID = lm.LevelID;

        SaveData sd = Singleton<SaveManager>.Instance.ProfileData;

        // Per-level record in the profile; its flags make each collection trophy count a given
        // level at most once across replays.
        SaveData.ProfileLevelData pld = sd.GetLevelData(Singleton<LevelManager>.Instance.LevelID);

        // Specific level IDs grant a fixed trophy at its top tier and report it as complete. d09
        // grants two trophies, and any other ID grants none here.
        if (levelID == "a01")
        {
            sd.UnlockTrophy("trophyRealA01", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealA01", 100.0f, true);
        }
        else if (levelID == "a04")
        {
            sd.UnlockTrophy("trophyRealStoryA04", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealStoryA04", 100.0f, true);
        }
        else if (levelID == "a05")
        {
            sd.UnlockTrophy("trophyRealStoryA05", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealStoryA05", 100.0f, true);
        }
        else if (levelID == "a06")
        {
            sd.UnlockTrophy("trophyRealA06", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealA06", 100.0f, true);
        }
        else if (levelID == "b02")
        {
            sd.UnlockTrophy("trophyRealStoryB02", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealStoryB02", 100.0f, true);
        }
        else if (levelID == "b08")
        {
            sd.UnlockTrophy("trophyRealStoryB08", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealStoryB08", 100.0f, true);
        }
        else if (levelID == "b10")
        {
            sd.UnlockTrophy("trophyRealB10", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealB10", 100.0f, true);
        }
        else if (levelID == "c02")
        {
            sd.UnlockTrophy("trophyRealStoryC02", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealStoryC02", 100.0f, true);
        }
        else if (levelID == "c09")
        {
            sd.UnlockTrophy("trophyRealStoryC09", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealStoryC09", 100.0f, true);
        }
        else if (levelID == "c10")
        {
            sd.UnlockTrophy("trophyRealC10", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealC10", 100.0f, true);
        }
        else if (levelID == "d09")
        {
            sd.UnlockTrophy("trophyRealD09", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealD09", 100.0f, true);

            sd.UnlockTrophy("trophyRealStoryD09", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealStoryD09", 100.0f, true);
        }
        else if (levelID == "e08")
        {
            sd.UnlockTrophy("trophyRealStoryE08", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealStoryE08", 100.0f, true);
        }
        else if (levelID == "e10")
        {
            // The trophy level is checked before unlocking, so VillaGui.m_StartDialog is set only
            // the first time e10 is finished.
            if (sd.GetTrophyLevel("trophyRealE10") == TrophyKind.LEVEL0)
            {
                VillaGui.m_StartDialog = true;
            }
            sd.UnlockTrophy("trophyRealE10", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealE10", 100.0f, true);
        }
        else if (levelID == "x09")
        {
            sd.UnlockTrophy("trophyCEX09", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyCEX09", 100.0f, true);
        }

        // Resets this static burglar counter so the next level starts from zero.
        Burglar.BURGLAR_STEAL_ON_LEVEL = 0;

        // Awarded only on levels with a burglar spawner. The nothing-destroyed flag starts true
        // and stays true unless other code clears it through the property.
        if (TrophyBurglarsNothingDestroyed == true && BurglarsPresent == true)
        {
            sd.UnlockTrophy("trophyRealChalSecurity", TrophyKind.LEVEL3);
            sm.ReportAchievement("trophyRealChalSecurity", 100.0f, true);
        }

        // Every buoy must be collected, and the level must have at least one. A level that has
        // already been counted is skipped, but the profile is still saved.
        if (m_TrophyAllCoinBouyCount > 0 && m_TrophyAllCoinBouyCount == TrophyCoinsBuoyCollected)
        {
            if (pld.CoinsBuoysOnLevelCleared == false)
            {
                pld.CoinsBuoysOnLevelCleared = true;
                sd.TrophyCoinsBuoysOnLevelsCollected++;

                if (Singleton<SocialManager>.Instance.IsProgressive)
                {
                    // Progress percentage: with a gold threshold of 10 and 4 cleared levels, 4 /
                    // 10 * 100 = 40. The clamp holds counts beyond the threshold at 100.
                    float CurrentCount = sd.TrophyCoinsBuoysOnLevelsCollected;
                    float MaxCount = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBuoys").TrophyForGold;
                    float percentage = Mathf.Clamp((CurrentCount / MaxCount) * 100.0f, 0.0f, 100.0f);
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyRealBuoys", percentage, true);
                }

                // Tiers unlock at exact counts only. The counter rises by one for each newly
                // cleared level, so each of 1, 6 and 11 is reached once. Without progressive
                // reporting, the platform achievement is reported only at 11.
                switch (sd.TrophyCoinsBuoysOnLevelsCollected)
                {
                    case 1:
                        sd.UnlockTrophy("trophyRealBuoys", TrophyKind.LEVEL1);
                        break;
                    case 6:
                        sd.UnlockTrophy("trophyRealBuoys", TrophyKind.LEVEL2);
                        break;
                    case 11:
                        if (!Singleton<SocialManager>.Instance.IsProgressive)
                        {
                            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealBuoys", 100.0f, true);
                        }
                        sd.UnlockTrophy("trophyRealBuoys", TrophyKind.LEVEL3);
                        break;
                }
            }
            Singleton<SaveManager>.Instance.SaveProfile();
        }

        // Collecting at least as many coins as the scene total qualifies, so extra coin credit
        // still counts. Levels with no coins never qualify.
        if (TrophyAllCoinsCount > 0 && TrophyAllCoinsCount <= TrophyCoinsCollected && pld.CoinsOnLevelCleared == false)
        {
            pld.CoinsOnLevelCleared = true;
            // Non-x levels feed the main coin counter, with tiers at 1, 21 and 41. x levels feed a
            // separate counter whose trophy unlocks when it reaches exactly 5.
            if (levelID.StartsWith("x") == false)
            {
                sd.TrophyCoinsOnLevelsCollected++;

                if (Singleton<SocialManager>.Instance.IsProgressive)
                {
                    float CurrentCount = sd.TrophyCoinsOnLevelsCollected;
                    float MaxCount = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealCoins").TrophyForGold;
                    float percentage = Mathf.Clamp((CurrentCount / MaxCount) * 100.0f, 0.0f, 100.0f);
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyRealCoins", percentage, true);
                }

                switch (sd.TrophyCoinsOnLevelsCollected)
                {
                    case 1:
                        sd.UnlockTrophy("trophyRealCoins", TrophyKind.LEVEL1);
                        break;
                    case 21:
                        sd.UnlockTrophy("trophyRealCoins", TrophyKind.LEVEL2);
                        break;
                    case 41:
                        if (!Singleton<SocialManager>.Instance.IsProgressive)
                        {
                            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealCoins", 100.0f, true);
                        }
                        sd.UnlockTrophy("trophyRealCoins", TrophyKind.LEVEL3);
                        break;
                }
                Singleton<SaveManager>.Instance.SaveProfile();
            }
            else
            {
                sd.TrophyCECoinsOnLevelsCollected++;

                if (sd.TrophyCECoinsOnLevelsCollected == 5)
                {
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyCECoins", 100.0f, true);
                    sd.UnlockTrophy("trophyCECoins", TrophyKind.LEVEL3);
                }
                Singleton<SaveManager>.Instance.SaveProfile();
            }
            Singleton<SaveManager>.Instance.SaveProfile();
        }

        // Requires every friend in the coin frenzy to be collected. Tiers unlock at exact counts
        // of 1, 2 and 4 counted levels.
        if (CoinFrenzy == true && CoinFrenzyTotalFriends == CoinFrenzyCollectedFriends && pld.TrophyCoinFrenzyFriendsOnLevel == false)
        {
            pld.TrophyCoinFrenzyFriendsOnLevel = true;
            sd.TrophyCoinFrenzyFriends++;

            if (Singleton<SocialManager>.Instance.IsProgressive)
            {
                float CurrentCount = sd.TrophyCoinFrenzyFriends;
                float MaxCount = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealSaveFriends").TrophyForGold;
                float percentage = Mathf.Clamp((CurrentCount / MaxCount) * 100.0f, 0.0f, 100.0f);
                Singleton<SocialManager>.Instance.ReportAchievement("trophyRealSaveFriends", percentage, true);
            }

            switch (sd.TrophyCoinFrenzyFriends)
            {
                case 1:
                    sd.UnlockTrophy("trophyRealSaveFriends", TrophyKind.LEVEL1);
                    break;
                case 2:
                    sd.UnlockTrophy("trophyRealSaveFriends", TrophyKind.LEVEL2);
                    break;
                case 4:
                    if (!Singleton<SocialManager>.Instance.IsProgressive)
                    {
                        Singleton<SocialManager>.Instance.ReportAchievement("trophyRealSaveFriends", 100.0f, true);
                    }
                    sd.UnlockTrophy("trophyRealSaveFriends", TrophyKind.LEVEL3);
                    break;
            }
            Singleton<SaveManager>.Instance.SaveProfile();
        }

        // Counts a ThiefMode level only if nobody was caught on it. Non-x levels advance a counter
        // with tiers at 1, 2 and 3. x levels other than x03 unlock their own trophy directly, and
        // x03 leaves the level flag unset.
        if (m_bThiefMode && m_ThiefModeTrophyCaughtCounter == 0 && pld.ThiefModeCaughtOnLevel == false)
        {
            if (levelID.StartsWith("x") == false)
            {
                pld.ThiefModeCaughtOnLevel = true;
                sd.TrophyThiefModeCaught++;

                if (Singleton<SocialManager>.Instance.IsProgressive)
                {
                    float CurrentCount = sd.TrophyThiefModeCaught;
                    float MaxCount = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealInfiltrate").TrophyForGold;
                    float percentage = Mathf.Clamp((CurrentCount / MaxCount) * 100.0f, 0.0f, 100.0f);
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyRealInfiltrate", percentage, true);
                }

                switch (sd.TrophyThiefModeCaught)
                {
                    case 1:
                        sd.UnlockTrophy("trophyRealInfiltrate", TrophyKind.LEVEL1);
                        break;
                    case 2:
                        sd.UnlockTrophy("trophyRealInfiltrate", TrophyKind.LEVEL2);
                        break;
                    case 3:
                        if (!Singleton<SocialManager>.Instance.IsProgressive)
                        {
                            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealInfiltrate", 100.0f, true);
                        }
                        sd.UnlockTrophy("trophyRealInfiltrate", TrophyKind.LEVEL3);
                        break;
                }
            }
            else if (levelID != "x03")
            {
                pld.ThiefModeCaughtOnLevel = true;
                Singleton<SocialManager>.Instance.ReportAchievement("trophyCEInfiltrate", 100.0f, true);
                sd.UnlockTrophy("trophyCEInfiltrate", TrophyKind.LEVEL3);
            }
            Singleton<SaveManager>.Instance.SaveProfile();
        }

        AudioManager am = Singleton<AudioManager>.Instance;
        // Stops every playing instance of the goal sound, looping until none remains, before the
        // completion sound starts.
        while (am.IsPlayingFX("g_goal_complete")) { am.StopFX("g_goal_complete"); }
        am.PlayFX("g_level_complete", 1.0f);

        Singleton<SaveManager>.Instance.SaveProfile();
        Singleton<ChainManager>.Instance.OnLevelFinished();

        //LevelFinished
        Singleton<EventManager>.Instance.Trigger(GameEvent.LevelFinished, null);

    }

    public void OnSpecialDialogueEnd(string dialogue, bool skipped)
    {
    }

    /// <summary>
    /// Handler for LevelStarted; from here on GameTime advances. Burglar spawners are told they may
    /// spawn, and CoinFrenzy levels show the finish button immediately.
    /// </summary>
    private void StartLevel()
    {
        m_bLevelStarted = true;
        Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarCanRestartSpawn, null);

        if (CoinFrenzy == true)
        {
            IngameMenu.Instance.ShowFinishButton();
        }
    }

    /// <summary>
    /// The display shows the score truncated to an int, so 99.9 shows as 99. Once the total reaches
    /// 100000, every further call unlocks and reports the trophy again.
    /// </summary>
    public void addToScore(float value)
    {
        m_scoreNumber = m_scoreNumber + value;
        IngameMenu.Instance.Score.ScoreText = (int)(m_scoreNumber);

        if(m_scoreNumber >= 100000f) {
            Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealCoinFrenzy", TrophyKind.LEVEL3);
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealCoinFrenzy", 100.0f, true);
        }
    }

    /// <summary>
    /// Clamped at zero: subtracting 50 from 30 leaves 0, not -20.
    /// </summary>
    public void subtractFromScore(int value)
    {
        m_scoreNumber -= value;
        if (m_scoreNumber < 0) m_scoreNumber = 0;

        IngameMenu.Instance.Score.ScoreText = (int)(m_scoreNumber);
    }

    /// <summary>
    /// Only the step from zero to one ghost enters scared mode; later spawns just raise the count.
    /// </summary>
    public void OnGhostSpawn()
    {
        ++m_CurrentGhostCount;

        if (m_CurrentGhostCount == 1)
        {
            SetScaredMode(true);
        }
    }

    public void OnGhostKilled()
    {
        --m_CurrentGhostCount;

        // Fires when the count drops to 2, back below the limit of 3 in IsGhostLimitReached, so
        // spawners may spawn again. Reaching 0 ends scared mode.
        if (m_CurrentGhostCount == 2)
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.GhostCanRestartSpawn, null);
        }

        if (m_CurrentGhostCount == 0)
        {
            SetScaredMode(false);
        }
    }

    /// <summary>
    /// The flag is updated before the event is raised and before SwitchChainTick is called on every
    /// ObjectBase, so any of them that read IsScaredMode see the new value.
    /// </summary>
    private void SetScaredMode(bool scared)
    {
        m_bScaredMode = scared;
        if (scared) {
            Singleton<EventManager>.Instance.Trigger(GameEvent.GhostSpawned, null);
        } else {
            Singleton<EventManager>.Instance.Trigger(GameEvent.GhostAllCleared, null);
        }
        UpdateChainedTicks();
    }

    private void UpdateChainedTicks()
    {
        // FindObjectsOfType scans the whole scene, so every scared-mode change costs a full
        // search.
        var objs = GameObject.FindObjectsOfType<ObjectBase>();
        foreach (var o in objs) {
            o.SwitchChainTick();
        }
    }

    public bool IsGhostLimitReached()
    {
        return (m_CurrentGhostCount >= 3);
    }

    public void OnBurglarSpawn()
    {
        ++m_CurrentBurglarCount;
    }

    /// <summary>
    /// Follows the ghost pattern: dropping from 3 to 2 raises BurglarCanRestartSpawn, matching the
    /// fixed limit of 3 in IsBurglarLimitReached.
    /// </summary>
    public void OnBurglarKilled()
    {
        --m_CurrentBurglarCount;

        if (m_CurrentBurglarCount == 2)
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.BurglarCanRestartSpawn, null);
        }
    }

    public bool AreAnyBurglarsActive()
    {
        return (m_CurrentBurglarCount > 0);
    }

    public bool IsBurglarLimitReached()
    {
        return (m_CurrentBurglarCount >= 3);
    }

    public void OnVandalSpawn()
    {
        ++m_CurrentVandalCount;
    }

    /// <summary>
    /// The restart event fires when the count falls to one below the level's VandalsMaxCount, for
    /// example from 3 to 2 when the maximum is 3.
    /// </summary>
    public void OnVandalKilled()
    {
        --m_CurrentVandalCount;

        if (m_CurrentVandalCount == (Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount - 1))
        {
            Singleton<EventManager>.Instance.Trigger(GameEvent.VandalCanRestartSpawn, null);
        }
    }

    /// <summary>
    /// Uses the level's VandalsMaxCount, which Awake raises from 0 to 3 on levels with a burglar
    /// spawner.
    /// </summary>
    public bool IsVandalLimitReached()
    {
        return (m_CurrentVandalCount >= Singleton<LevelManager>.Instance.CurrentLevel.VandalsMaxCount);
    }

    /// <summary>
    /// Valid only on ThiefMode levels, where Awake built the guard list; on other levels the list
    /// is null.
    /// </summary>
    public void ThiefMode_CheckCatchToleration()
    {
        foreach (SecurityguardThiefMode it in m_ThiefModeSecurityGuards)
        {
            it.CheckCatchToleration();
        }
    }

    /// <summary>
    /// Clears the static instance only if it is this object, so destroying a duplicate does not
    /// unregister the registered one.
    /// </summary>
    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }

        // -1 means either Awake never stored a value or the stored default was already
        // never-sleep; in both cases nothing is restored.
        if (m_DefaultSleepTimeout != -1)
        {
            Screen.sleepTimeout = m_DefaultSleepTimeout;
        }

        if (Singleton<EventManager>.Instance)
            Singleton<EventManager>.Instance.Unbind(this);
    }

    private IngameMenu m_IngameMenu;

    /// <summary>
    /// Level limits in seconds, parsed in Start; the expert time is only passed to the clock.
    /// </summary>
    private float m_LevelTime;
    private float m_LevelExpertTime;
    private float m_scoreNumber;
    private float m_GameTime;
    private float m_TimeOffset;

    private bool m_bLevelStarted;
    private bool m_bLevelFinished;
    private bool m_IsTimeStopped;
    private bool m_bScaredMode;
    private bool m_PiersPresent;
    private bool m_BurglarsPresent;
    private bool m_WaterTanksPresent;

    private bool m_bExploraMode;
    private bool m_bThiefMode;
    private bool m_bCoinFrenzy;
    private int m_CoinFrenzyTotalFriends;
    private int m_CoinFrenzyCollectedFriends;
    private List<SecurityguardThiefMode> m_ThiefModeSecurityGuards;
    private Worker m_ThiefModeWorker;
    private bool m_bExploraPuzzleSolved;
    private int m_ExploraIgnore;
    private int m_ExploraModeTrophyPuzzleCounter;
    private int m_ThiefModeTrophyCaughtCounter;
    private int m_iTrophyStandLevelFourCount;
    private int m_iTrophyStandCount;

    private bool m_TrophySwitchesMade;
    private int m_TrophySwitchesBuilt;
    private int m_TrophyCoinsCollected;
    private int m_TrophyAllCoinsCount;
    /// <summary>
    /// Number of CoinBuoy-tagged objects found in Start; compared with TrophyCoinsBuoyCollected
    /// when the level ends.
    /// </summary>
    private int m_TrophyAllCoinBouyCount;
    private int m_TrophyCoinsBuoyCollected;
    private int m_A06GateOpen;

    /// <summary>
    /// Live creature counts kept by the spawn and kill callbacks; they are not saved.
    /// </summary>
    private int m_CurrentGhostCount;
    private int m_CurrentBurglarCount;
    private int m_CurrentVandalCount;

    /// <summary>
    /// Stays -1 until Awake records the device setting; OnDestroy checks for that value.
    /// </summary>
    private int m_DefaultSleepTimeout = -1;

    private bool m_TrophyBurglarsNothingDestroyed = true;
    private bool m_TrophyWatertankNeverEmpty = true;
}
