/*
 * Keeps the game's persistent state: device-wide prefs holding up to five player names and the
 * current player, the current player's profile data, and a cached purchase flag. Awake reads a
 * "gameconfig" XML resource to set the full-version flag, then Load creates the save folders,
 * loads or creates the purchase cache, loads the device prefs and, if a current player is
 * recorded, that player's profile. Profiles and prefs are read and written through
 * SaveBackupUtils. Settings methods write into the loaded profile and push the same value to
 * AudioManager, and the profile is written on pause, on quit and by SaveSettings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Linq;

using System.Xml.Linq;
using UnityEngine;

public class SaveManager : Singleton<SaveManager>
{
	private enum BuildModes
	{
		debug,
		master,
		unknown
	}

	public const float DEFAULT_MASTER_VOLUME = 1.0f;
	public const float DEFAULT_SOUND_VOLUME = 0.7f;
	public const float DEFAULT_MUSIC_VOLUME = 0.7f;
	public const float DEFAULT_AMBIENT_VOLUME = 0.7f;
	public const float DEFAULT_VO_VOLUME = 0.7f;
	public const int DEFAULT_MUTE_SOUND = 0;
	public const int DEFAULT_MUTE_MUSIC = 0;
	public const int DEFAULT_MUTE_AMBIENT = 0;
	public const int DEFAULT_TUTORIALS = 1; // 1 meaning true
	public const int DEFAULT_PROGRESSBARS = 0;
	public const int DEFAULT_FULLSCREEN = 1;
	public const int DEFAULT_MUTE_VO = 0;

	public static readonly string MAIN_FILENAME = "Main";
	public static readonly bool CE = true;
	public static readonly string ENABLE_GOLD = "false";
	public static readonly bool SURVEY = false;
	public static readonly bool SURVEY_LINK = false;
	public static readonly bool ENABLE_GUIDE = false;
	
	private string m_SavePath;

	private static bool IS_FULL_VERSION = false;
	
	/// <summary>
	/// True when the config marked the build as full; otherwise the cached purchase flag decides.
	/// </summary>
	public static bool IsFullVersion { get { return IS_FULL_VERSION ? true : Singleton<SaveManager>.Instance.WP8Unlocked; } }

	public static bool IS_FIRST_TIME = false;
	private BuildModes m_BuildMode = BuildModes.unknown;
	private string m_GameConfigFilepath;
	WP8StoreUnlock m_WP8StoreUnlock;

	private SaveData m_CurrentPlayerData;
	private LocalPlayerPrefs m_LocalPlayerPrefs;

	int m_screenWidth;
	int m_screenHight;
	
	private static bool m_ShowProfileFixWarning = false;

	/// <summary>
	/// Returns false until Load has created the cache object. The setter changes only memory;
	/// SaveStoreCache writes it to disk.
	/// </summary>
	public bool WP8Unlocked
	{
		get 
		{
			if( m_WP8StoreUnlock != null )
			{
				return m_WP8StoreUnlock.WP8IsPurchased;
			}
			return false;
		}
		set { m_WP8StoreUnlock.WP8IsPurchased = value; }
	}

	public SaveData ProfileData
	{
		get{return m_CurrentPlayerData;}
		set{m_CurrentPlayerData = value;}
	}

	public LocalPlayerPrefs LocalPlayerPrefs
	{
		get{return m_LocalPlayerPrefs;}
		set{m_LocalPlayerPrefs = value;}
	}
	
	/// <summary>
	/// The getter returns null before the prefs are loaded. The setter saves the prefs at once and
	/// loads a profile only for a non-empty name, so assigning an empty string clears the selection
	/// without loading anything.
	/// </summary>
	public string CurrentPlayer
	{
		get
		{
			if (LocalPlayerPrefs != null)
			{
				return LocalPlayerPrefs.CurrentPlayer;
			}
			return null;
		}
		set
		{
			LocalPlayerPrefs.CurrentPlayer = value;
			SaveLocalPlayerPrefs();
			if (value.Length > 0)
			{
				LoadProfile();
			}
		}
	}

	public bool IsGoldProfile 
	{ 
		get	{ return ENABLE_GOLD == "@true@" ||  ENABLE_GOLD == "true" ? (CurrentPlayer != null ? CurrentPlayer.Contains("Gold") : false) : false; }
	}
	
	/// <summary>
	/// The volume getters below fall back to the DEFAULT constants while no profile is loaded, and
	/// the mute getters fall back to false.
	/// </summary>
	public float VoVolume
	{
		get { return m_CurrentPlayerData != null ? m_CurrentPlayerData.VOVolume : DEFAULT_VO_VOLUME; }
	}
	
	public float MusicVolume
	{
		get { return m_CurrentPlayerData != null ? m_CurrentPlayerData.MusicVolume : DEFAULT_MUSIC_VOLUME; }
	}
	
	public float FXVolume
	{
		get { return m_CurrentPlayerData != null ? m_CurrentPlayerData.SoundVolume : DEFAULT_SOUND_VOLUME; }
	}
	
	public float AmbientVolume
	{
		get { return m_CurrentPlayerData != null ? m_CurrentPlayerData.AmbientVolume : DEFAULT_AMBIENT_VOLUME; }
	}
	
	public bool IsMuteMusic
	{
		get { return m_CurrentPlayerData != null ? m_CurrentPlayerData.MuteMusic : false; }
	}

	public bool IsMuteAmbient
	{
		get { return m_CurrentPlayerData != null ? m_CurrentPlayerData.MuteAmbient : false; }
	}

	public bool IsMuteFX
	{
		get { return m_CurrentPlayerData != null ? m_CurrentPlayerData.MuteSound : false; }
	}

	public bool IsMuteVO
	{
		get { return m_CurrentPlayerData != null ? m_CurrentPlayerData.MuteVO : false; }
	}


	/// <summary>
	/// With no profile loaded, tutorials count as on, matching DEFAULT_TUTORIALS.
	/// </summary>
	public bool AreTutorialsOn
	{
		get
		{
			if (m_CurrentPlayerData == null)
				return true;
			return m_CurrentPlayerData.Tutorials == true;
		}
	}


    public bool AreProgressBarsOn
	{
		// Mobile goals force progress bars on, whatever the profile says.
		get { return MobileUtils.UseMobileGoals ? true : (m_CurrentPlayerData != null && m_CurrentPlayerData.ProgressBars == true); }
	}

    /// <summary>
    /// These read LocalPlayerPrefs directly, so they need Load to have run first.
    /// </summary>
    public bool IsFullscreen
	{
		get { return this.LocalPlayerPrefs.FullScreen; }
	}

    public int ScreenHight
	{
		get { return this.LocalPlayerPrefs.ScreenHeight;}
	}

    public int ScreenWidht
	{
		get { return this.LocalPlayerPrefs.ScreenWidth; }
	}
	
	public static bool ShowProfileFixWarning
	{
		get { return m_ShowProfileFixWarning; }
		set { m_ShowProfileFixWarning = value; }
	}
	
	/// <summary>
	/// base.Awake runs first so the singleton is set up before loading. Only the values "FREE" or
	/// "FULL" change the flag, and only while it is still false, so once the build is marked full
	/// it stays full. Any other value leaves the flag as it was.
	/// </summary>
	public override void Awake()
	{
		base.Awake();

        IS_FIRST_TIME = false;

		m_GameConfigFilepath = "gameconfig";
		TextAsset textAsset = null;
		XDocument xmlConfig = null;
		
		{
			textAsset = Resources.Load( m_GameConfigFilepath ) as TextAsset;
			if( textAsset != null )
				xmlConfig = XDocument.Parse ( textAsset.text );
		}
			
		if( xmlConfig.Root.Element( "SalesModel" ) != null )
		{
			var model = xmlConfig.Root.Element( "SalesModel" ).Value;
			if( !IS_FULL_VERSION )
			{
				if( model == "FREE" )
					IS_FULL_VERSION = false;
				else if( model == "FULL" )
					IS_FULL_VERSION = true;
			}
		}
		
		Load();
	}
	
	/// <summary>
	/// Waits one frame, then clears the developer console. Start launches it.
	/// </summary>
	IEnumerator ClearConsole()
	{
		yield return null;
		UnityEngine.Debug.ClearDeveloperConsole();
	}
	
	/// <summary>
	/// The environment variable is set before any serialization runs. The folders are created
	/// before the cache file is written into Saves/DATA. Device prefs are loaded and checked before
	/// the profile, because the profile to load is named there. On a first run no current player is
	/// recorded, so no profile is loaded.
	/// </summary>
	void Load()
	{
		Environment.SetEnvironmentVariable( "MONO_REFLECTION_SERIALIZER", "yes" );
		
        m_SavePath = "Saves/";

        PortableIO.Directory.Create("Saves/DATA/");
        PortableIO.Directory.Create("Saves/SAVE/");
		
		// LoadOrCreateStoreUnlockCache replaces this object in both of its branches.
		m_WP8StoreUnlock = new WP8StoreUnlock();
		LoadOrCreateStoreUnlockCache( "Saves/DATA/str_cache_wp8.xml" );

		LoadLocalPlayerPrefs();
		
		LocalPlayerPrefs.CheckWithPlayerPrefs();
		
		if (LocalPlayerPrefs.CurrentPlayer != null && LocalPlayerPrefs.CurrentPlayer != string.Empty)
		{
			LoadProfile();
		}
	}
	
	/// <summary>
	/// If no cache file exists, a default unpurchased object is written so the next launch finds
	/// the file.
	/// </summary>
	void LoadOrCreateStoreUnlockCache( string path )
	{
		if( PortableIO.File.Exists( path ) )
		{
			m_WP8StoreUnlock = XMLSerializationUtils.DeserializeStoreCacheFromXML( path );
		}
		else
		{
			m_WP8StoreUnlock = new WP8StoreUnlock();
			PortableIO.File.CreateEmpty( path );
			XMLSerializationUtils.SerializeEncryptedToXML( path, m_WP8StoreUnlock );
		}
	}
	
	/// <summary>
	/// Both branches end with a fresh empty file followed by an encrypted write. An existing file
	/// is deleted first.
	/// </summary>
	public void SaveStoreCache()
	{
		string path = "Saves/DATA/str_cache_wp8.xml";
		if( PortableIO.File.Exists( path ) )
		{
			PortableIO.File.Delete( path );
			PortableIO.File.CreateEmpty( path );
			XMLSerializationUtils.SerializeEncryptedToXML( path, m_WP8StoreUnlock );
		}
		else
		{
			PortableIO.File.CreateEmpty( path );
			XMLSerializationUtils.SerializeEncryptedToXML( path, m_WP8StoreUnlock );
		}
	}
	
	/// <summary>
	/// The slot is picked from the incremented count. For example, a PlayerCount of 2 puts the name
	/// in PlayerName3 and sets the count to 3. With five or more names already stored, no slot is
	/// written but PlayerCount still rises.
	/// </summary>
	public void AddPlayer(string name)
	{
		int count = LocalPlayerPrefs.PlayerCount;
		count++;
		if (count == 1)
		{
			LocalPlayerPrefs.PlayerName1 = name;
		}
		else if (count == 2)
		{
			LocalPlayerPrefs.PlayerName2 = name;
		}
		else if (count == 3)
		{
			LocalPlayerPrefs.PlayerName3 = name;
		}
		else if (count == 4)
		{
			LocalPlayerPrefs.PlayerName4 = name;
		}
		else if (count == 5)
		{
			LocalPlayerPrefs.PlayerName5 = name;
		}

		LocalPlayerPrefs.PlayerCount = count;
		
		SaveLocalPlayerPrefs();
	}

	/// <summary>
	/// Finds the first slot holding the name, shifts every later name down by one and blanks slot
	/// 5. For example, A,B,C with B removed becomes A,C,"". The profile delete and the count
	/// decrement run even when no slot matched. CurrentPlayer is cleared only when the count
	/// reaches zero.
	/// </summary>
	public void RemovePlayer(string name)
	{
		int count = LocalPlayerPrefs.PlayerCount;
		if (name == LocalPlayerPrefs.PlayerName1)
		{
			LocalPlayerPrefs.PlayerName1 = LocalPlayerPrefs.PlayerName2;
			LocalPlayerPrefs.PlayerName2 = LocalPlayerPrefs.PlayerName3;
			LocalPlayerPrefs.PlayerName3 = LocalPlayerPrefs.PlayerName4;
			LocalPlayerPrefs.PlayerName4 = LocalPlayerPrefs.PlayerName5;
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		else if (name == LocalPlayerPrefs.PlayerName2)
		{
			LocalPlayerPrefs.PlayerName2 = LocalPlayerPrefs.PlayerName3;
			LocalPlayerPrefs.PlayerName3 = LocalPlayerPrefs.PlayerName4;
			LocalPlayerPrefs.PlayerName4 = LocalPlayerPrefs.PlayerName5;
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		else if (name == LocalPlayerPrefs.PlayerName3)
		{
			LocalPlayerPrefs.PlayerName3 = LocalPlayerPrefs.PlayerName4;
			LocalPlayerPrefs.PlayerName4 = LocalPlayerPrefs.PlayerName5;
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		else if (name == LocalPlayerPrefs.PlayerName4)
		{
			LocalPlayerPrefs.PlayerName4 = LocalPlayerPrefs.PlayerName5;
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}
		else if (name == LocalPlayerPrefs.PlayerName5)
		{
			LocalPlayerPrefs.PlayerName5 = string.Empty;
		}

		DeleteProfile(name);

		count--;
		if (count <= 0)
		{
			count = 0;
			LocalPlayerPrefs.CurrentPlayer = string.Empty;
		}
		
		LocalPlayerPrefs.PlayerCount = count;
		
		SaveLocalPlayerPrefs();
	}
	
	/// <summary>
	/// The new profile is not stored in ProfileData or written to disk here.
	/// </summary>
	public SaveData CreateNewProfile()
	{
		SaveData newProfileData = new SaveData();
		
		// always unlock the first level after character creation
		SaveData.ProfileLevelData firstLevel = newProfileData.GetLevelData("a01");
		firstLevel.LevelUnlocked = true;

		// With a gold profile, the new profile gets full access and 1000000 money.
		if (IsGoldProfile)
		{
			newProfileData.FullAcess = true;
			newProfileData.VillaMoneyAmount = 1000000;
		}
		
		return newProfileData;
	}
	
	public void SaveProfile()
	{
		SaveBackupUtils.SaveProfileWithBackup();
	}
	
	/// <summary>
	/// Saves only when a profile is loaded.
	/// </summary>
	public void OnApplicationPause()
	{
		if (m_CurrentPlayerData != null)
		{
            SaveProfile();
		}
	}
	
	/// <summary>
	/// ProfileChanged is raised after the load finishes, with a null payload.
	/// </summary>
	public void LoadProfile()
	{
		SaveBackupUtils.LoadProfileWithBackup();

		// let any interested parties know about the profile change
		Singleton<EventManager>.Instance.Trigger(GameEvent.ProfileChanged, null);
	}

	void DeleteProfile(string name)
	{
		SaveBackupUtils.DeleteProfileWithBackup( name );
	}
	
	public void LoadLocalPlayerPrefs()
	{
		SaveBackupUtils.LoadLocalPlayerPrefsWithBackup();
	}
	
	public void SaveLocalPlayerPrefs()
	{
		SaveBackupUtils.SaveLocalPlayerPrefsWithBackup();
	}
	
	/// <summary>
	/// Each setting method below needs a loaded profile. Changes stay in memory until SaveProfile
	/// or SaveSettings runs.
	/// </summary>
	public void MuteMusic(bool isTrue)
	{
		m_CurrentPlayerData.MuteMusic = isTrue;
		Singleton<AudioManager>.Instance.MuteMusic = isTrue;
	}

	/// <summary>
	/// One toggle controls both the sound and ambient mutes, in the profile and in AudioManager.
	/// </summary>
	public void MuteSound(bool isTrue)
	{
		m_CurrentPlayerData.MuteSound = isTrue;
		m_CurrentPlayerData.MuteAmbient = isTrue;
		Singleton<AudioManager>.Instance.MuteFX = isTrue;
		Singleton<AudioManager>.Instance.MuteAmbient = isTrue;
	}

	public void MuteVO(bool isTrue)
	{
		m_CurrentPlayerData.MuteVO = isTrue;
		Singleton<AudioManager>.Instance.MuteVO = isTrue;
	}

	/// <summary>
	/// Turning tutorials off skips the running tutorial and leaves Time.timeScale at 0, which halts
	/// scaled time until something else restores it.
	/// </summary>
	public void ToggleTutorials(bool isTrue)
	{
		m_CurrentPlayerData.Tutorials = isTrue;

		// force the current tutorial to skip if they turn tutorials off
		if (!isTrue && Tutorial.Instance != null)
		{
			Tutorial.Instance.Skip();
			Time.timeScale = 0f;
		}
	}

	public void ToggleProgressBars(bool isTrue)
	{
		m_CurrentPlayerData.ProgressBars = isTrue;
	}
	
	public void ToggleFullscreen(bool isTrue)
	{
	}

	public void ChangeMusicVolume(float val)
	{
		m_CurrentPlayerData.MusicVolume = val;
		Singleton<AudioManager>.Instance.VolumeMusic = val;
	}
	
	public void ChangeVOVolume(float val)
	{
		m_CurrentPlayerData.VOVolume = val;
		Singleton<AudioManager>.Instance.VolumeVO = val;
	}

	/// <summary>
	/// As with MuteSound, one value sets both the sound and ambient volumes.
	/// </summary>
	public void ChangeSoundVolume(float val)
	{
		m_CurrentPlayerData.SoundVolume = val;
		m_CurrentPlayerData.AmbientVolume = val;
		Singleton<AudioManager>.Instance.VolumeFX = val;
		Singleton<AudioManager>.Instance.VolumeAmbient = val;
	}
	
	/// <summary>
	/// Records the current screen size. A windowed start runs ChangeToWindowed, which yields for
	/// one frame.
	/// </summary>
	void Start()
    {
        StartCoroutine(ClearConsole());

        m_screenHight = Screen.height;
		m_screenWidth = Screen.width;
		if( !Screen.fullScreen )
		{
			StartCoroutine( ChangeToWindowed() );
		}
	}

	void Update()
    {
	}
	
	public IEnumerator ChangeToWindowed()
	{
		yield return null;
	}
	
	void CheckResolutions()
    {
	
	}

	/// <summary>
	/// Once level "b04" is completed, loads the "paywall" level and returns true. Needs a loaded
	/// profile.
	/// </summary>
	public bool CheckForPaywall()
	{
		if(Singleton<SaveManager>.Instance.ProfileData.GetLevelData("b04").LevelCompleted)
		{
			LoadingMenu.LoadLevel("paywall", "");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Flushes Unity PlayerPrefs, then writes the device prefs, then the profile.
	/// </summary>
	public void SaveSettings()
	{
        PlayerPrefs.Save();

		SaveLocalPlayerPrefs();
		SaveProfile();
	}
	
	/// <summary>
	/// The profile is saved before the base quit handler runs.
	/// </summary>
	protected override void OnApplicationQuit()
	{
        SaveProfile();
        base.OnApplicationQuit();
	}
}

/// <summary>
/// Plain object serialized into the str_cache_wp8.xml cache. It starts out unpurchased.
/// </summary>
public class WP8StoreUnlock
{
	public WP8StoreUnlock(){ WP8IsPurchased = false; }
	public bool WP8IsPurchased{ get; set; }
}
