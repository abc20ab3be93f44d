using System;
using System.Collections.Generic;

/// <summary>
/// One player's profile: level progress, trophies and their counters, unlocked regions and
/// memorials, villa money and upgrades, settings and the seen-once flags. Saved whole with the
/// BinaryFormatter by SaveBackupUtils, so only fields are kept.
/// </summary>
[Serializable]
public class SaveData
{
	/// <summary>
	/// The saved progress of one level.
	/// </summary>
	[Serializable]
	public class ProfileLevelData
	{
		private bool m_LevelCompleted;
		private bool m_LevelUnlocked;
		private bool m_LevelJustUnlocked;
		private bool m_GoldRewardEarned;
		private bool m_SilverRewardEarned;
		private bool m_BonusRewardEarned;
		private bool m_DevScoreBeaten;
		private bool m_CoinsBuoysOnLevelCleared;
		private bool m_CoinsOnLevelCleared;
		private bool m_TrophyCoinFrenzyFriendsOnLevel;
		private bool m_ThiefModeCaughtOnLevel;
		// No time yet: any finished run is faster.
		private float m_BestCompletionTime = float.MaxValue;
		private int m_BestLevelScore;

		public bool LevelCompleted { get { return m_LevelCompleted; } set { m_LevelCompleted = value; } }
		public bool LevelUnlocked { get { return m_LevelUnlocked; } set { m_LevelUnlocked = value; } }
		public bool LevelJustUnlocked { get { return m_LevelJustUnlocked; } set { m_LevelJustUnlocked = value; } }
		public bool GoldRewardEarned { get { return m_GoldRewardEarned; } set { m_GoldRewardEarned = value; } }
		public bool SilverRewardEarned { get { return m_SilverRewardEarned; } set { m_SilverRewardEarned = value; } }
		public bool BonusRewardEarned { get { return m_BonusRewardEarned; } set { m_BonusRewardEarned = value; } }
		public bool DevScoreBeaten { get { return m_DevScoreBeaten; } set { m_DevScoreBeaten = value; } }
		public bool CoinsBuoysOnLevelCleared { get { return m_CoinsBuoysOnLevelCleared; } set { m_CoinsBuoysOnLevelCleared = value; } }
		public bool CoinsOnLevelCleared { get { return m_CoinsOnLevelCleared; } set { m_CoinsOnLevelCleared = value; } }
		public bool TrophyCoinFrenzyFriendsOnLevel { get { return m_TrophyCoinFrenzyFriendsOnLevel; } set { m_TrophyCoinFrenzyFriendsOnLevel = value; } }
		public bool ThiefModeCaughtOnLevel { get { return m_ThiefModeCaughtOnLevel; } set { m_ThiefModeCaughtOnLevel = value; } }
		public float BestCompletionTime { get { return m_BestCompletionTime; } set { m_BestCompletionTime = value; } }
		public int BestLevelScore { get { return m_BestLevelScore; } set { m_BestLevelScore = value; } }
	}

	private Dictionary<string, ProfileLevelData> m_Levels = new Dictionary<string, ProfileLevelData>();
	private Dictionary<string, int> m_Trophies = new Dictionary<string, int>();
	private List<string> m_Regions = new List<string>();
	private List<string> m_Memorials = new List<string>();
	private List<string> m_Upgrades = new List<string>();

	private string m_SelectedLevel = "a01";
	private int m_VillaMoneyAmount;

	private bool m_IntroViewed;
	private bool m_CEIntroViewed;
	private bool m_MapTutorialSeen;
	private bool m_VillaFirstTime;
	private bool m_FullAcess;

	private float m_VOVolume = SaveManager.DEFAULT_VO_VOLUME;
	private float m_MusicVolume = SaveManager.DEFAULT_MUSIC_VOLUME;
	private float m_SoundVolume = SaveManager.DEFAULT_SOUND_VOLUME;
	private float m_AmbientVolume = SaveManager.DEFAULT_AMBIENT_VOLUME;
	private bool m_MuteMusic = SaveManager.DEFAULT_MUTE_MUSIC == 1;
	private bool m_MuteAmbient = SaveManager.DEFAULT_MUTE_AMBIENT == 1;
	private bool m_MuteSound = SaveManager.DEFAULT_MUTE_SOUND == 1;
	private bool m_MuteVO = SaveManager.DEFAULT_MUTE_VO == 1;
	private bool m_Tutorials = SaveManager.DEFAULT_TUTORIALS == 1;
	private bool m_ProgressBars = SaveManager.DEFAULT_PROGRESSBARS == 1;

	private int m_TrophySpecialLevelCount;
	private int m_TrophyGoldCount;
	private int m_TrophyCEGoldCount;
	private int m_TrophyBonusCount;
	private int m_TrophyCEBonusCount;
	private int m_TrophyDevRecordCount;
	private int m_TrophyCEDevRecordCount;
	private int m_TrophyCoinsBuoysOnLevelsCollected;
	private int m_TrophyCoinsOnLevelsCollected;
	private int m_TrophyCECoinsOnLevelsCollected;
	private int m_TrophyCoinFrenzyFriends;
	private int m_TrophyThiefModeCaught;
	private int m_TrophyCEGhostsCount;
	private int m_TrophyPlantCount;
	private int m_TrophyWateringCount;

	#region Flags

	public bool IntroViewed { get { return m_IntroViewed; } set { m_IntroViewed = value; } }
	public bool CEIntroViewed { get { return m_CEIntroViewed; } set { m_CEIntroViewed = value; } }
	public bool MapTutorialSeen { get { return m_MapTutorialSeen; } set { m_MapTutorialSeen = value; } }
	/// <summary>
	/// Set once the villa money first covers the base house upgrade (VillaMenu.IsGotoVilla).
	/// </summary>
	public bool VillaFirstTime { get { return m_VillaFirstTime; } set { m_VillaFirstTime = value; } }
	/// <summary>
	/// Every level and region open (gold profiles).
	/// </summary>
	public bool FullAcess { get { return m_FullAcess; } set { m_FullAcess = value; } }

	/// <summary>
	/// The villa opens together with its first visit, or at once for full access profiles.
	/// </summary>
	public bool VillaUnlocked { get { return m_VillaFirstTime || m_FullAcess; } }

	public string SelectedLevel { get { return m_SelectedLevel; } set { m_SelectedLevel = value; } }
	public int VillaMoneyAmount { get { return m_VillaMoneyAmount; } set { m_VillaMoneyAmount = value; } }

	#endregion

	#region Settings

	public float VOVolume { get { return m_VOVolume; } set { m_VOVolume = value; } }
	public float MusicVolume { get { return m_MusicVolume; } set { m_MusicVolume = value; } }
	public float SoundVolume { get { return m_SoundVolume; } set { m_SoundVolume = value; } }
	public float AmbientVolume { get { return m_AmbientVolume; } set { m_AmbientVolume = value; } }
	public bool MuteMusic { get { return m_MuteMusic; } set { m_MuteMusic = value; } }
	public bool MuteAmbient { get { return m_MuteAmbient; } set { m_MuteAmbient = value; } }
	public bool MuteSound { get { return m_MuteSound; } set { m_MuteSound = value; } }
	public bool MuteVO { get { return m_MuteVO; } set { m_MuteVO = value; } }
	public bool Tutorials { get { return m_Tutorials; } set { m_Tutorials = value; } }
	public bool ProgressBars { get { return m_ProgressBars; } set { m_ProgressBars = value; } }

	#endregion

	#region Trophy counters

	public int TrophySpecialLevelCount { get { return m_TrophySpecialLevelCount; } set { m_TrophySpecialLevelCount = value; } }
	public int TrophyGoldCount { get { return m_TrophyGoldCount; } set { m_TrophyGoldCount = value; } }
	public int TrophyCEGoldCount { get { return m_TrophyCEGoldCount; } set { m_TrophyCEGoldCount = value; } }
	public int TrophyBonusCount { get { return m_TrophyBonusCount; } set { m_TrophyBonusCount = value; } }
	public int TrophyCEBonusCount { get { return m_TrophyCEBonusCount; } set { m_TrophyCEBonusCount = value; } }
	public int TrophyDevRecordCount { get { return m_TrophyDevRecordCount; } set { m_TrophyDevRecordCount = value; } }
	public int TrophyCEDevRecordCount { get { return m_TrophyCEDevRecordCount; } set { m_TrophyCEDevRecordCount = value; } }
	public int TrophyCoinsBuoysOnLevelsCollected { get { return m_TrophyCoinsBuoysOnLevelsCollected; } set { m_TrophyCoinsBuoysOnLevelsCollected = value; } }
	public int TrophyCoinsOnLevelsCollected { get { return m_TrophyCoinsOnLevelsCollected; } set { m_TrophyCoinsOnLevelsCollected = value; } }
	public int TrophyCECoinsOnLevelsCollected { get { return m_TrophyCECoinsOnLevelsCollected; } set { m_TrophyCECoinsOnLevelsCollected = value; } }
	public int TrophyCoinFrenzyFriends { get { return m_TrophyCoinFrenzyFriends; } set { m_TrophyCoinFrenzyFriends = value; } }
	public int TrophyThiefModeCaught { get { return m_TrophyThiefModeCaught; } set { m_TrophyThiefModeCaught = value; } }
	public int TrophyCEGhostsCount { get { return m_TrophyCEGhostsCount; } set { m_TrophyCEGhostsCount = value; } }
	public int TrophyPlantCount { get { return m_TrophyPlantCount; } set { m_TrophyPlantCount = value; } }
	public int TrophyWateringCount { get { return m_TrophyWateringCount; } set { m_TrophyWateringCount = value; } }

	#endregion

	#region Trophies

	/// <summary>
	/// Trophy id to the tier earned (TrophyKind.LEVEL1..LEVEL3).
	/// </summary>
	public IDictionary<string, int> TrophyBase { get { return m_Trophies; } }

	/// <summary>
	/// The tier earned, TrophyKind.LEVEL0 when the trophy is not earned at all.
	/// </summary>
	public int GetTrophyLevel(string id)
	{
		int tier;
		if (id != null && m_Trophies.TryGetValue(id, out tier))
			return tier;
		return TrophyKind.LEVEL0;
	}

	/// <summary>
	/// Records a tier; a lower tier than the one already earned changes nothing.
	/// </summary>
	public void UnlockTrophy(string id, int tier)
	{
		if (string.IsNullOrEmpty(id))
			return;
		tier = Math.Min(tier, TrophyKind.LEVEL3);
		if (tier > GetTrophyLevel(id))
			m_Trophies[id] = tier;
	}

	#endregion

	#region Levels, regions, memorials, villa

	/// <summary>
	/// The stored data of a level, made (locked, not completed) on first request.
	/// </summary>
	public ProfileLevelData GetLevelData(string levelId)
	{
		if (levelId == null)
			levelId = string.Empty;
		ProfileLevelData data;
		if (!m_Levels.TryGetValue(levelId, out data))
		{
			data = new ProfileLevelData();
			m_Levels[levelId] = data;
		}
		return data;
	}

	public bool IsRegionUnlocked(string region)
	{
		return m_Regions.Contains(region);
	}

	public void UnlockRegion(string region)
	{
		if (!m_Regions.Contains(region))
			m_Regions.Add(region);
	}

	public bool IsMemorialUnlocked(string memorial)
	{
		return m_Memorials.Contains(memorial);
	}

	public void UnlockMemorial(string memorial)
	{
		if (!m_Memorials.Contains(memorial))
			m_Memorials.Add(memorial);
	}

	/// <summary>
	/// True when the villa variant (an element name plus its level digit, e.g. "villaUpPond1")
	/// is the one bought for its element; given a bare element name ("villaUpPond"), true when
	/// any variant of it is bought.
	/// </summary>
	public bool HasUpgrade(string variantName)
	{
		if (string.IsNullOrEmpty(variantName))
			return false;
		foreach (string up in m_Upgrades)
		{
			if (up == variantName || ElementOf(up) == variantName)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Records a bought villa variant. An element shows one variant at a time, so any other
	/// variant of the same element (same name, other last digit) is replaced.
	/// </summary>
	public void AddUpgrade(string variantName)
	{
		if (string.IsNullOrEmpty(variantName))
			return;
		string element = ElementOf(variantName);
		m_Upgrades.RemoveAll(delegate(string up) { return ElementOf(up) == element; });
		m_Upgrades.Add(variantName);
	}

	/// <summary>
	/// The element name of a variant: the name without its last digit.
	/// </summary>
	private static string ElementOf(string variantName)
	{
		if (variantName.Length > 0 && char.IsDigit(variantName[variantName.Length - 1]))
			return variantName.Substring(0, variantName.Length - 1);
		return variantName;
	}

	#endregion
}
