/*
 * Runs the end-of-level summary screen: it scores the finished level, records the result in the
 * player profile and then reveals the summary rows one after another with counting animations.
 * prepareAndSaveSummary calls setUp, which works out the scores and updates best time, one-time
 * rewards and trophy counters. It then calls setUpLayout, which pays villa money, fills texts and
 * rows and saves the profile. Start must already have run, because it fills m_Rewards, and show
 * needs both steps done first. While show runs, m_CurrentReward marks the row being counted. A
 * click, touch or Escape in Update stops the sequence and calls instantShow, which uses that index
 * to reveal only what is still hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SummaryMenu : MonoBehaviour 
{
	/// <summary>
	/// Points per whole second of time left; setUp multiplies the floored time left by this value.
	/// </summary>
	public int m_TimeBonus;
	/// <summary>
	/// Multiplier for the summed amounts of resource types 0 to 3; cash is added after the
	/// multiplication, so it is not multiplied.
	/// </summary>
	public int m_ResBonus;
	/// <summary>
	/// Used as the fade-in duration of the whole panel and as the pause between the early steps of
	/// show.
	/// </summary>
	public float m_SummaryBlendTime;
	public float m_ComponentsBlendTime;
	public Vector2 m_initPosition;
	/// <summary>
	/// Passed to SummaryReward.startCounter, which returns the duration show waits before moving to
	/// the next row.
	/// </summary>
	public float m_LevelScoreCounterSpeed;
	/// <summary>
	/// Shared by the completion-time row and the time-left bonus row.
	/// </summary>
	public float m_TimeBonusCounterSpeed;
	public float m_ResBonusCounterSpeed;
	public float m_TotalScoreCounterSpeed;
	public float m_TotalFundsCounterSpeed;
	/// <summary>
	/// setUpLayout uses index 0 for a silver time and index 1 for a plain completion; a gold time
	/// keeps whichever sprite the award already has.
	/// </summary>
	public Sprite[] m_Awards;
	/// <summary>
	/// A new instance is made for every reward effect, and each row gets its own copy of the line
	/// effect.
	/// </summary>
	public UnityEngine.Object m_SummaryRewardEffectPrefab;
	public UnityEngine.Object m_SummaryLineEffectPrefab;
		
	private int m_TotalScore;
	/// <summary>
	/// Base score plus any silver, gold and bonus-goal rewards, before the time-left and resource
	/// bonuses.
	/// </summary>
	private int m_LevelScore;
	private int m_ResourceLeftBonus;
	private int m_TimeLeftBonus;
	/// <summary>
	/// Villa money before this level's payout; the funds row counts up from it.
	/// </summary>
	private int m_LastVillaMoneyAmount;

	/// <summary>
	/// Set at the end of show or by instantShow; instantShow returns early once it is true.
	/// </summary>
	private bool m_IsFullyShown;
	private bool m_IsShowing;
	private	SummaryReward[] m_Rewards;
	/// <summary>
	/// Index in m_Rewards of the row being counted; it only moves forward after a row's counter
	/// ends.
	/// </summary>
	private int m_CurrentReward;
	
	private bool m_IsTitleShown;
	private bool m_AreButtonShown;
	
	private float m_CompletionTime;
	private bool m_IsSilverTime;
	private bool m_IsGoldTime;
	private bool m_IsBonusCompleted;
	private float m_TimeLeft;

	private string m_RewardType;

	public bool IsFullyShown
	{
		get { return m_IsFullyShown; }
	}

	/// <summary>
	/// Hides every renderer and polygon collider, then picks up the six rows in a fixed order.
	/// setUpLayout, show and instantShow all rely on that order: time, level score, time bonus,
	/// resource bonus, total and funds.
	/// </summary>
	void Start () 
	{
		hideComponents();
				
		m_Rewards = new SummaryReward[6];
		m_Rewards[0] = transform.FindChild("summaryTime").GetComponent<SummaryReward>();
		m_Rewards[1] = transform.FindChild("summaryReward1").GetComponent<SummaryReward>();
		m_Rewards[2] = transform.FindChild("summaryReward2").GetComponent<SummaryReward>();
		m_Rewards[3] = transform.FindChild("summaryReward3").GetComponent<SummaryReward>();
		m_Rewards[4] = transform.FindChild("summaryRewardTotal").GetComponent<SummaryReward>();
		m_Rewards[5] = transform.FindChild("summaryRewardFunds").GetComponent<SummaryReward>();
				
		m_IsTitleShown = false;
		m_AreButtonShown = false;
		
		m_TotalScore = 0;
		m_ResourceLeftBonus = 0;
		m_TimeLeftBonus = 0;
		m_IsShowing = false;
		m_IsFullyShown = false;
		
		m_CompletionTime = 0f;
		m_IsSilverTime = false;
		m_IsGoldTime = false;
		m_IsBonusCompleted = false;
		m_TimeLeft = 0f;
	}
	
	/// <summary>
	/// Only active while show is running; releasing the left mouse button, any touch, or releasing
	/// Escape skips the rest of the sequence.
	/// </summary>
	void Update()
	{
		if (m_IsShowing)
		{		
			if (Input.GetMouseButtonUp(0) || Input.touchCount > 0 || Input.GetKeyUp(KeyCode.Escape))
			{
				StopCoroutine("show");
				instantShow();
			}
		}
	}

	/// <summary>
	/// Reads the final game state and works out the three score parts and the total. With a level
	/// score of 1000, silver multiplier 0.5, gold multiplier 0.25 and a bonus of 200, a gold run
	/// with the bonus done gives 1000+500+250+200 = 1950 for m_LevelScore. The same method then
	/// updates the per-level profile record and the trophy counters.
	/// </summary>
	private void setUp()
	{
		LevelManager.LevelData levelData = Singleton<LevelManager>.Instance.CurrentLevel;
		ResourceManager resManager = Singleton<ResourceManager>.Instance;
		
		float fGoldMult = levelData.RewardGold;
		float fSilverMult = levelData.RewardSilver;
		int iBonus = levelData.RewardBonus;
		int iLevelScore = (int)GameWorld.Instance.ScoreNumber;
		int iTotalScore = iLevelScore;
		
		// check badges
		m_RewardType = Singleton<LangManager>.Instance.GetText("summaryChapterCompleted");
		
		// Clamped so the stored time is never negative.
		m_CompletionTime = GameWorld.Instance.GameTime - 1f; // time starts always at 1s
		if (m_CompletionTime < 0f)
			m_CompletionTime = 0f;
        Clock clock = IngameMenu.Instance.Clock;
		m_IsGoldTime = clock.LevelTimeState == Clock.ELevelTimeState.Gold;
		// Any clock state ordered at or above Silver counts as a silver time.
		m_IsSilverTime = clock.LevelTimeState >= Clock.ELevelTimeState.Silver;
		m_IsBonusCompleted = BonusDesignGoals.CurrentResult() == BonusResult.Complete;
		m_TimeLeft = GameWorld.Instance.TimeLeft;
		
		// Coin frenzy sets both time flags but adds no multiplier and no bonus, so the total stays
		// at the plain level score.
		if (GameWorld.Instance.CoinFrenzy)
		{
			m_IsSilverTime = true;
			m_IsGoldTime = true;
		}
		else
		{
			if (m_IsSilverTime)
			{
				iTotalScore += (Mathf.CeilToInt(fSilverMult * iLevelScore));
				
				if (m_IsGoldTime)
					iTotalScore += (Mathf.CeilToInt(fGoldMult * iLevelScore));				
			}
			
			if (m_IsBonusCompleted)
				iTotalScore += iBonus;
		}
		
		m_LevelScore = iTotalScore;
		
		// Time left 12.7 with m_TimeBonus 10 gives 12*10 = 120; a negative time left gives a
		// negative product, which is clamped to zero.
		int timeLeftBonus = Mathf.FloorToInt(m_TimeLeft) * m_TimeBonus;
		
		if (timeLeftBonus < 0)
			timeLeftBonus = 0;
		
		int resLeftBonus = 0;
		// Sums resource types 0 to 3. With amounts 3, 2, 0 and 5 and m_ResBonus 50, this gives
		// 500, and 120 cash makes 620.
		for (int i = 0; i < 4; i++)
		{
			resLeftBonus += resManager.GetResource((ResourceType)i);
		}
				
		resLeftBonus *= m_ResBonus;
		resLeftBonus += resManager.GetResource(ResourceType.Cash);
		if (resLeftBonus < 0)
			resLeftBonus = 0;
		
		iTotalScore += timeLeftBonus + resLeftBonus;
		
		m_TimeLeftBonus = timeLeftBonus;
		m_ResourceLeftBonus = resLeftBonus;
		m_TotalScore = iTotalScore;
		
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		SaveData.ProfileLevelData profileLevelData = profile.GetLevelData(Singleton<LevelManager>.Instance.LevelID);
		LevelManager.LevelData levelDataOld = Singleton<LevelManager>.Instance.CurrentLevel;


		m_LastVillaMoneyAmount = profile.VillaMoneyAmount;

		// Counts a special level only on its first completion, so this check must stay before
		// LevelCompleted is set below.
		if (Singleton<LevelManager>.Instance.CurrentLevel.SpecialValue == "Special" && !profileLevelData.LevelCompleted)
        {
            profile.TrophySpecialLevelCount++;
            SocialManager manager = Singleton<SocialManager>.Instance;

            if (Singleton<SocialManager>.Instance.IsProgressive)
            {
                // Progressive reporting sends the share of the gold target reached, clamped to
                // 0..100; 3 of 5 gives 60.
                float totalSpecialLevels = profile.TrophySpecialLevelCount;
                float totalSpecialLevelsForGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealSpecials").TrophyForGold;
                float percentage = Mathf.Clamp(totalSpecialLevels/totalSpecialLevelsForGold*100, 0, 100);
                manager.ReportAchievement("trophyRealSpecials", percentage);
            }
            
            // Tiers unlock at exactly 1, 3 and 5 completions. Without progressive reporting, 100
            // is reported only at the last tier.
            switch (profile.TrophySpecialLevelCount)
            {
                case 1:
                    profile.UnlockTrophy("trophyRealSpecials", TrophyKind.LEVEL1);
                    break;
                case 3:
                    profile.UnlockTrophy("trophyRealSpecials", TrophyKind.LEVEL2);
                    break;
                case 5:
                    if (!Singleton<SocialManager>.Instance.IsProgressive)
                    {
                        manager.ReportAchievement("trophyRealSpecials", 100);
                    }
                    
                    profile.UnlockTrophy("trophyRealSpecials", TrophyKind.LEVEL3);
                    break;
            }
        }      
		// Set only after the first-completion test above has read the old value.
		profileLevelData.LevelCompleted = true;
		
		// Unlocks the next level and flags it as just unlocked. The selection moves to it only
		// after a non-special level.
		string nextName = levelDataOld.Next;		
		SaveData.ProfileLevelData profileLevelNextData = profile.GetLevelData(nextName);
			
		profileLevelNextData.LevelUnlocked = true;
		profileLevelNextData.LevelJustUnlocked = true;
		if (levelDataOld.SpecialValue != "Special")
		{
			profile.SelectedLevel = nextName;	
		}
		
		
		// The best time is only ever lowered.
		if (m_CompletionTime < profileLevelData.BestCompletionTime)
		{
			profileLevelData.BestCompletionTime = m_CompletionTime;
		}
		
		// Silver and gold rewards are recorded once per level, and trophies count only on that
		// first earning.
		if (m_IsSilverTime && !profileLevelData.SilverRewardEarned)
		{
			profileLevelData.SilverRewardEarned = true;
			m_RewardType = Singleton<LangManager>.Instance.GetText("summarySilverTime");
		}
		
		if (m_IsGoldTime && !profileLevelData.GoldRewardEarned)
		{
			m_RewardType = Singleton<LangManager>.Instance.GetText("summaryGoldTime");
			profileLevelData.GoldRewardEarned = true;
			
			// A gold time that came from coin frenzy is recorded on the level but adds nothing to
			// any gold trophy count.
			if (!GameWorld.Instance.CoinFrenzy)
			{
				if (!Singleton<LevelManager>.Instance.LevelID.StartsWith("x")) // capitulo especial
				{
					profile.TrophyGoldCount++;
					SocialManager manager = Singleton<SocialManager>.Instance;

                    if (Singleton<SocialManager>.Instance.IsProgressive)
                    {
                        float totalGoldTimes = profile.TrophyGoldCount;
                        float totalGoldTimesForGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealGoldTimes").TrophyForGold;
                        float percentage = Mathf.Clamp(totalGoldTimes/totalGoldTimesForGold*100, 0, 100);
                        manager.ReportAchievement("trophyRealGoldTimes", percentage);
                    }

					// Gold tiers unlock at exactly 10, 23 and 46 first-time gold levels.
					switch (profile.TrophyGoldCount)
					{
                        case 10:
							profile.UnlockTrophy("trophyRealGoldTimes", TrophyKind.LEVEL1);
							break;
                        case 23:
							profile.UnlockTrophy("trophyRealGoldTimes", TrophyKind.LEVEL2);
							break;
                        case 46:
                            if (!Singleton<SocialManager>.Instance.IsProgressive)
                            {
                                manager.ReportAchievement("trophyRealGoldTimes", 100);
                            }
							
							profile.UnlockTrophy("trophyRealGoldTimes", TrophyKind.LEVEL3);
							break;
					}
				}
				else
				{
					// Levels whose ID starts with "x" use their own counter. From the ninth
					// first-time gold onward, each one unlocks the trophy and reports 100 again.
					profile.TrophyCEGoldCount++;
					
					if (profile.TrophyCEGoldCount >= 9)
					{		
						profile.UnlockTrophy("trophyCEGoldTimes", TrophyKind.LEVEL3);
                        Singleton<SocialManager>.Instance.ReportAchievement("trophyCEGoldTimes", 100);
 					}
				}
			}
		}
		
		// The bonus goal works the same way: it is counted once per level, with separate counters
		// for levels whose ID starts with "x".
		if (m_IsBonusCompleted && !profileLevelData.BonusRewardEarned)
		{
			profileLevelData.BonusRewardEarned = true;
			
			if (!Singleton<LevelManager>.Instance.LevelID.StartsWith("x")) // capitulo especial
			{
				profile.TrophyBonusCount++;
                SocialManager manager = Singleton<SocialManager>.Instance;

                if (Singleton<SocialManager>.Instance.IsProgressive)
                {
                    float totalBonusLevels = profile.TrophyBonusCount;
                    float totalBonusLevelsForGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealBonusDesign").TrophyForGold;
                    float percentage = Mathf.Clamp(totalBonusLevels/totalBonusLevelsForGold*100, 0, 100);
                    manager.ReportAchievement("trophyRealBonusDesign", percentage);
                }

				// Bonus tiers unlock at exactly 5, 20 and 40.
				switch (profile.TrophyBonusCount)
				{
                    case 5:
						profile.UnlockTrophy("trophyRealBonusDesign", TrophyKind.LEVEL1);
						break;
                    case 20:
						profile.UnlockTrophy("trophyRealBonusDesign", TrophyKind.LEVEL2);
						break;
                    case 40:
                        if (!Singleton<SocialManager>.Instance.IsProgressive)
                        {
                            manager.ReportAchievement("trophyRealBonusDesign", 100);
                        }
						
						profile.UnlockTrophy("trophyRealBonusDesign", TrophyKind.LEVEL3);
						break;
				}				
			}
			else
			{
				profile.TrophyCEBonusCount++;
				
				// Unlocks only when the count is exactly 7, so later bonuses do not report again.
				if (profile.TrophyCEBonusCount == 7)
				{
					profile.UnlockTrophy("trophyCEBonusDesign", TrophyKind.LEVEL3);
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyCEBonusDesign", 100);
 				}
			}			
		}				
	}

	/// <summary>
	/// Reads the flags and totals set by setUp, so it must run after it. It picks the award and
	/// heading texts, pays villa money for any improvement on the best score, wires the buttons and
	/// gives each row its final value.
	/// </summary>
	private void setUpLayout()
	{
		LangManager lang = Singleton<LangManager>.Instance; 
		LevelManager.LevelData levelData = Singleton<LevelManager>.Instance.CurrentLevel;

		Transform summaryAward = transform.FindChild("summaryAward");
		Transform summaryTypeText = transform.FindChild("summaryTypeText");
		
		if (GameWorld.Instance.CoinFrenzy)
		{
			// Coin frenzy and gold times show the gold text and leave the award sprite as it is.
			summaryTypeText.GetComponent<TextMeshPro>().text = lang.GetText("summaryGoldTime");
		}
		else if (m_IsGoldTime)
		{
			summaryTypeText.GetComponent<TextMeshPro>().text = lang.GetText("summaryGoldTime");
		}
		else if (m_IsSilverTime)
		{
			summaryAward.GetComponent<SpriteRenderer>().sprite = m_Awards[0];
			summaryTypeText.GetComponent<TextMeshPro>().text = lang.GetText("summarySilverTime");
		}
		else
		{
			summaryAward.GetComponent<SpriteRenderer>().sprite = m_Awards[1];
			summaryTypeText.GetComponent<TextMeshPro>().text = lang.GetText("summaryChapterCompleted");
		}		
		
		SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
		SaveData.ProfileLevelData profileLevelData = profile.GetLevelData(Singleton<LevelManager>.Instance.LevelID);

		
		// A stored best of zero is treated as a first clear: a higher total then shows the
		// well-done text rather than the best-score text.
		int iBestScore = profileLevelData.BestLevelScore;
		
		Transform summaryTopText = transform.FindChild("summaryBravoText");	
		// The developer score banner needs both a higher total and a gold time. The trophy counts
		// only the first beat; a new best score is saved, paid and reported on every beat.
		if (m_TotalScore > levelData.DevScore && m_IsGoldTime)
		{
			summaryTopText.GetComponent<TextMeshPro>().text = lang.GetText("summaryDevScoreBeaten");
			
			if (!profileLevelData.DevScoreBeaten)
			{
				profileLevelData.DevScoreBeaten = true;
				if (!Singleton<LevelManager>.Instance.LevelID.StartsWith("x")) // capitulo especial
				{
					profile.TrophyDevRecordCount++;
					SocialManager manager = Singleton<SocialManager>.Instance;

                    if (Singleton<SocialManager>.Instance.IsProgressive)
                    {
                        float totalDevScores = profile.TrophyDevRecordCount;
                        float totalDevScoresForGold = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealDevScore").TrophyForGold;
                        float percentage = Mathf.Clamp(totalDevScores/totalDevScoresForGold*100, 0, 100);
                        manager.ReportAchievement("trophyRealDevScore", percentage);
                    }

                    // This report of 1 is sent on every first beat, next to the progressive
                    // percentage report.
                    Singleton<SocialManager>.Instance.ReportAchievement("trophyRealDevScore", 1);

					// Tiers unlock at exactly 1, 25 and 50 beaten developer scores.
					switch (profile.TrophyDevRecordCount)
					{
                        case 1:
							profile.UnlockTrophy("trophyRealDevScore", TrophyKind.LEVEL1);
							break;
                        case 25:
							profile.UnlockTrophy("trophyRealDevScore", TrophyKind.LEVEL2);
							break;
                        case 50:
                            if (!Singleton<SocialManager>.Instance.IsProgressive)
                            {
                                manager.ReportAchievement("trophyRealDevScore", 100);
                            }

							profile.UnlockTrophy("trophyRealDevScore", TrophyKind.LEVEL3);
							break;
					}
				}
				else
				{
					profile.TrophyCEDevRecordCount++;
					
					// Levels whose ID starts with "x" unlock and report only when the count is
					// exactly 10.
					if (profile.TrophyCEDevRecordCount == 10)
					{		
						profile.UnlockTrophy("trophyCEDevScore", TrophyKind.LEVEL3);
						Singleton<SocialManager>.Instance.ReportAchievement("trophyCEDevScore", 100);
					}
				}
			}
			
			// Pays one unit per started 10 points of improvement: a best of 1200 and a total of
			// 1355 give ceil(155/10) = 16.
			if (iBestScore < m_TotalScore)
			{		
				// every 10 pontos 1 em dinheiro
				profile.VillaMoneyAmount += Mathf.CeilToInt((m_TotalScore - iBestScore) / 10f);
				profileLevelData.BestLevelScore = m_TotalScore;

				Singleton<SocialManager>.Instance.ReportLeaderboard(Singleton<LevelManager>.Instance.LevelID, m_TotalScore);
			}	
		}
		else
		{
			
			// With no developer-score beat, a higher total still saves the best, pays money and
			// reports to the leaderboard, just as in the branch above.
			if (iBestScore < m_TotalScore)
			{					
				if (iBestScore != 0)
				{
					summaryTopText.GetComponent<TextMeshPro>().text = lang.GetText("summaryBestScore");
				}
				else
				{
					summaryTopText.GetComponent<TextMeshPro>().text = lang.GetText("summaryWellDone");	
				}
				// every 10 pontos 1 em dinheiro
				profile.VillaMoneyAmount += Mathf.CeilToInt((m_TotalScore - iBestScore) / 10f);
				profileLevelData.BestLevelScore = m_TotalScore;

				Singleton<SocialManager>.Instance.ReportLeaderboard(Singleton<LevelManager>.Instance.LevelID, m_TotalScore);
			}
			else
			{
				summaryTopText.GetComponent<TextMeshPro>().text = lang.GetText("summaryWellDone");
			}
		}
		
		// buttons	
		foreach (Transform child in base.gameObject.transform)
		{
			switch (child.name)
			{
				case "summarySuccessText":
					child.GetComponent<TextMeshPro>().text = lang.GetText("summarySuccess");
					break;
				case "summaryContinueButton":
					child.GetComponentInChildren<TextMeshPro>().text = lang.GetText("summaryButtonContinue");
					child.GetComponent<GuiBehavior>().OnMouseClick += delegate(GuiBehavior giu)
					{
						continueAction();
					};
					break;
				case "summaryRestartButton":
					child.GetComponentInChildren<TextMeshPro>().text = lang.GetText("summaryButtonReplay");
					child.GetComponent<GuiBehavior>().OnMouseClick += delegate(GuiBehavior e) 
					{
						restartAction();
					};
					break;
			}
		}
		
		// The time row is counted as a time value rather than a score.
		m_Rewards[0].IsTime = true;
		m_Rewards[0].FinalValue = m_CompletionTime;
		m_Rewards[0].RewardText = lang.GetText("summaryLevelTime");
		
		m_Rewards[1].FinalValue = m_LevelScore;
		m_Rewards[1].RewardText = lang.GetText("summaryReward1");
		
		m_Rewards[2].FinalValue = m_TimeLeftBonus;
		m_Rewards[2].RewardText = lang.GetText("summaryReward2");
		
		m_Rewards[3].FinalValue = m_ResourceLeftBonus;
		m_Rewards[3].RewardText = lang.GetText("summaryReward3");
		
		m_Rewards[4].FinalValue = m_TotalScore;
		m_Rewards[4].RewardText = lang.GetText("summaryTotalScore");
		
		// Read after the payout above, so the funds row ends at the new balance.
		m_Rewards[5].FinalValue = Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount;
		m_Rewards[5].RewardText = lang.GetText("summaryTotalFunds");
		
		foreach (SummaryReward summaryReward in m_Rewards)
		{
			// Each row gets its own particle system instance.
			summaryReward.SummaryLineEffect = ((GameObject)Instantiate(m_SummaryLineEffectPrefab)).GetComponent<ParticleSystem>();
		}
	}
	
	/// <summary>
	/// Must be called before show, and after Start has filled the reward rows.
	/// </summary>
	public void prepareAndSaveSummary()
	{
		setUp();
		setUpLayout();
		Singleton<SaveManager>.Instance.SaveProfile(); /* only save profile and not the local summary. 
		                                                  In case of a menu where summary is disabled the
		                                                  summary is setup and shown when arriving a level
		*/
	}
	
	/// <summary>
	/// Runs as a coroutine: it fades in the panel, then the title, then the awards after the time
	/// row, then each row in turn. Every row waits the duration its counter returns through time.
	/// m_CurrentReward is advanced only after a row's counter ends, so instantShow knows which rows
	/// still need finishing.
	/// </summary>
	public IEnumerator show()
	{
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", base.transform, 1.0f);

        float time = 0f;
		
		m_IsShowing = true;
		m_CurrentReward = 0;
        base.gameObject.renderer.enabled = true;
        Utils.LeanFadeFrom(base.gameObject, 0f, m_SummaryBlendTime, 0f, false, true, LeanTweenType.linear);

 		yield return new WaitForSeconds(m_SummaryBlendTime);
		
		showTitle();
		
		yield return new WaitForSeconds(m_SummaryBlendTime);
		
		blendSummaryReward(m_Rewards[0]);
		// The completion-time counter is the only one that passes true, matching IsTime set on
		// this row.
		m_Rewards[0].startCounter(0, m_CompletionTime, true, m_TimeBonusCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);
		
		m_Rewards[0].onCounterEnd();
		m_CurrentReward = 1;
		
		// Runs in the same step that sets m_CurrentReward to 1, which is why instantShow shows
		// awards only when the index is still 0.
		showAwards();		
		
		yield return new WaitForSeconds(m_SummaryBlendTime);
		
		blendSummaryReward(m_Rewards[1]);
		m_Rewards[1].startCounter(0, m_LevelScore, false, m_LevelScoreCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);

		m_Rewards[1].onCounterEnd();	
		m_CurrentReward = 2;
		
		blendSummaryReward(m_Rewards[2]);
		m_Rewards[2].startCounter(0, m_TimeLeftBonus, false, m_TimeBonusCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);
		
		m_Rewards[2].onCounterEnd();
		m_CurrentReward = 3;
		
		blendSummaryReward(m_Rewards[3]);
		m_Rewards[3].startCounter(0, m_ResourceLeftBonus, false, m_ResBonusCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);

		m_Rewards[3].onCounterEnd();
		m_CurrentReward = 4;
		
		blendSummaryReward(m_Rewards[4]);
		m_Rewards[4].startCounter(0, m_TotalScore, false, m_TotalScoreCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);
		
		m_Rewards[4].onCounterEnd();
		m_CurrentReward = 5;
		
		// Shown just after the index becomes 5, which matches the index of 4 or less that
		// instantShow uses to show it.
		showBravoText();
		
		blendSummaryReward(m_Rewards[5]);
		// Counts from the balance saved before the payout up to the current balance, so only this
		// level's payout is animated.
		m_Rewards[5].startCounter(m_LastVillaMoneyAmount, Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount, false, m_TotalFundsCounterSpeed, out time);
		
		yield return new WaitForSeconds(time);

		m_Rewards[5].onCounterEnd();
				
		stopCountAudio();
		
		showButtons();		
		
		m_IsShowing = false;
		m_IsFullyShown = true;
        // Reports to the in-game menu that the summary has finished.
        IngameMenu.Instance.SummaryFinished = true;
	}
	
	/// <summary>
	/// Completes the sequence at once from the current row. Rows that have not started are faded in
	/// and their renderers enabled before each row jumps to its final value. The title, awards,
	/// bravo text and buttons are shown only if show has not reached them yet.
	/// </summary>
	private void instantShow()
	{
		if (m_IsFullyShown)
			return;

		// Stops the counting sound, because interrupted counters are not left to end on their own.
		stopCountAudio();
		
		Utils.SetOpacity(base.gameObject, 1f);
		
		for (int i = m_CurrentReward; i < 6; i++)
		{
			if (!m_Rewards[i].Started)
			{
				Renderer[] renderers = m_Rewards[i].gameObject.GetComponentsInChildren<Renderer>();
				Utils.LeanFadeFrom(m_Rewards[i].gameObject, 0.0f, m_ComponentsBlendTime, 0.0f, true, true, LeanTweenType.linear);

				foreach (Renderer rend in renderers)
					rend.enabled = true;
			}

			m_Rewards[i].instantShow();
		}
		
		if (!m_IsTitleShown)
		{
			showTitle(false);
		}
		
		if (m_CurrentReward == 0)
		{
			showAwards();
		}
		
		if (m_CurrentReward <= 4)
		{
			showBravoText();
		}
		
		if (!m_AreButtonShown)
		{
			showButtons();
		}
		
		m_IsShowing = false;
		
		m_IsFullyShown = true;
        IngameMenu.Instance.SummaryFinished = true;
	}

	/// <summary>
	/// The title fade uses a fixed 0.2 s rather than m_ComponentsBlendTime.
	/// </summary>
	private void showTitle(bool skip = false)
	{
		Transform summaryTitle = transform.FindChild("summarySuccessText");
		summaryTitle.renderer.enabled = true;
		Utils.LeanFadeFrom(summaryTitle.gameObject, 0.0f, 0.2f, 0.0f, true, true, LeanTweenType.linear);
		Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", summaryTitle, 1.0f);
		PlayRewardEffect(summaryTitle.transform.position);
		
		m_IsTitleShown = true;
	}
	
	/// <summary>
	/// The ribbon only appears when the bonus goal was completed.
	/// </summary>
	private void showAwards()
	{
		// show summary chapter completed or gold time achieved
		Transform summaryImage = transform.FindChild("summaryAward");
		
		Transform summaryRibbon = transform.FindChild("summaryRibbon");
		Transform summaryTypeText = transform.FindChild("summaryTypeText");
			
		summaryImage.renderer.enabled = true;
		summaryTypeText.renderer.enabled = true;

		Utils.LeanFadeFrom(summaryImage.gameObject, 0.0f, m_ComponentsBlendTime, 0.0f, true, true, LeanTweenType.linear);
		Utils.LeanFadeFrom(summaryTypeText.gameObject, 0.0f, m_ComponentsBlendTime, 0.0f, true, true, LeanTweenType.linear);
		PlayRewardEffect(summaryImage.position);
		PlayRewardEffect(summaryTypeText.position);
		
		if (m_IsBonusCompleted)
		{
			summaryRibbon.renderer.enabled = true;
			Utils.LeanFadeFrom(summaryRibbon.gameObject, 0.0f, m_ComponentsBlendTime, 0.0f, true, true, LeanTweenType.linear);
			PlayRewardEffect(summaryRibbon.position);
		}
		
		Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", summaryTypeText, 1.0f);
	}
	
	private void showBravoText()
	{
		Transform summaryText = transform.FindChild("summaryBravoText");
		summaryText.renderer.enabled = true;
		Utils.LeanFadeFrom(summaryText.gameObject, 0.0f, m_ComponentsBlendTime, 0.0f, true, true, LeanTweenType.linear);
		Singleton<AudioManager>.Instance.PlayFX("gui_points_reward", summaryText, 1.0f);
		PlayRewardEffect(summaryText.position);
	}
	
	/// <summary>
	/// Matches children by name: names containing "Ornament" are checked first, then names
	/// containing "Button". Button colliders are enabled again here because hideComponents turned
	/// them off, so the buttons cannot be clicked until this runs.
	/// </summary>
	private void showButtons()
	{
		foreach (Transform child in base.gameObject.transform)
		{
			if (child.name.Contains("Ornament"))
			{
				child.renderer.enabled = true;
				Utils.LeanFadeFrom(child.gameObject, 0.0f, m_ComponentsBlendTime, 0.0f, true, true, LeanTweenType.linear);
			}
			
			else if (child.name.Contains("Button"))
			{
				child.renderer.enabled = true;
				child.GetComponentInChildren<MeshRenderer>().renderer.enabled = true;
				child.GetComponentInChildren<PolygonCollider2D>().enabled = true;
				Utils.LeanFadeFrom(child.gameObject, 0.0f, m_ComponentsBlendTime, 0.0f, true, true, LeanTweenType.linear);
			}
		}

		m_AreButtonShown = true;
	}
	
	/// <summary>
	/// Turns on the row's own renderer and every renderer below it, then fades the whole row in
	/// from zero opacity.
	/// </summary>
	private void blendSummaryReward(SummaryReward reward)
	{
		GameObject rewardObj = reward.gameObject;
		rewardObj.renderer.enabled = true;
		Renderer[] renderers = rewardObj.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in renderers)
		{
			rend.enabled = true;
		}
		Utils.LeanFadeFrom(rewardObj, 0.0f, m_ComponentsBlendTime, 0.0f, true, true, LeanTweenType.linear);
	}

	private void stopCountAudio()
	{
		if (Singleton<AudioManager>.Instance.IsPlayingFX("gui_points_count"))
		{
			Singleton<AudioManager>.Instance.StopFX("gui_points_count");
		}
	}
	
	private void continueAction()
	{
		continueActionInternal();
	}

	/// <summary>
	/// Resets the time scale to 1 before leaving. The next scene is chosen in this order: a
	/// cutscene for the current scene, the paywall after level b04 if the full game is not
	/// purchased, the villa, the special-chapter menu for levels whose ID starts with "x", and
	/// otherwise the level menu.
	/// </summary>
	private void continueActionInternal()
	{
		hideComponents();

		Time.timeScale = 1.0f;

		// check if we gotta play a cutscene
        string nextCutscene = Singleton<CutsceneManager>.Instance.GetLevelCutscene(Application.loadedLevelName);
		if (!string.IsNullOrEmpty(nextCutscene))
		{
			CutsceneMenu.PlayCutscene(nextCutscene);
		}
		else if (Singleton<LevelManager>.Instance.LevelID == "b04" && !Singleton<SparkPromoManager>.Instance.IsFullgamePurchased)
		{
			Paywall.QuitAfterClick = false;
			
			Singleton<SparkPromoManager>.Instance.PaywallRequestFromGame = true;
			LoadingMenu.LoadLevel("paywall");
		}
		else if (VillaMenu.IsGotoVilla())
		{
			LoadingMenu.LoadLevel("villaMenu");
		}
		else if (Singleton<LevelManager>.Instance.LevelID.StartsWith("x")) // capitulo especial
		{
			LoadingMenu.LoadLevel("CElevelMenu");
		}
		else
		{
			LoadingMenu.LoadLevel("levelMenu");
		}
	}
	
	private void restartAction()
	{
		restartActionInternal();
	}
	
	/// <summary>
	/// Reloads the current level by its ID.
	/// </summary>
	private void restartActionInternal()
	{
		LoadingMenu.LoadLevel(Singleton<LevelManager>.Instance.LevelID);
	}

	/// <summary>
	/// Disables every renderer and 2D polygon collider under this object, so nothing is visible or
	/// clickable until the show steps turn it on again.
	/// </summary>
	private void hideComponents()
	{
		Renderer[] renderers = base.gameObject.GetComponentsInChildren<Renderer>();
		foreach (Renderer rend in renderers)
			rend.enabled = false;
		
		PolygonCollider2D[] colliders = base.gameObject.GetComponentsInChildren<PolygonCollider2D>();
		foreach (PolygonCollider2D col in colliders)
			col.enabled = false;
	}
    
    /// <summary>
    /// Creates a new effect instance at the given position and plays it through a coroutine on this
    /// component.
    /// </summary>
    private void PlayRewardEffect(Vector3 pos)
    {
        // prepara a fumaça
        ParticleSystem particle =  ((GameObject)Instantiate(m_SummaryRewardEffectPrefab)).GetComponent<ParticleSystem>();
        particle.transform.position = pos;
        StartCoroutine(Utils.PlayEffect(particle, false));
    }
}
