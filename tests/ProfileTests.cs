// Profiles, settings, the store cache and the level resume state, through SaveManager and
// GameStateManager as the game calls them, across restarts on one data folder.
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class ProfileTests
{
	/// <summary>
	/// Adds and selects a player through SaveManager directly, with no menu; the player must be
	/// added before it is made current.
	/// </summary>
	static TestGame WithPlayer(string name)
	{
		TestGame game = new TestGame().Start();
		SaveManager.Instance.AddPlayer(name);
		SaveManager.Instance.CurrentPlayer = name;
		return game;
	}

	/// <summary>
	/// Save files sit under Saves/SAVE in the test's data folder; the name includes its extension.
	/// </summary>
	static string SaveFile(TestGame game, string name) { return Path.Combine(game.DataPath, "Saves", "SAVE", name); }

	[Fact]
	public void FirstStartWritesTheStoreCacheUnpaidAndThePrefs()
	{
		using (TestGame game = new TestGame().Start())
		{
			string cache = Path.Combine(game.DataPath, "Saves", "DATA", "str_cache_wp8.xml");
			// The first start writes the store cache with the product not purchased.
			Assert.False(XMLSerializationUtils.DeserializeStoreCacheFromXML("Saves/DATA/str_cache_wp8.xml").WP8IsPurchased);
			Assert.True(File.Exists(SaveFile(game, "Main.prefs")));
			Assert.False(SaveManager.IsFullVersion);

			// A cache that cannot be read counts as not purchased.
			File.WriteAllText(cache, "not encrypted");
			// The restart reads the overwritten cache back; it cannot be read, so the full version
			// stays off.
			game.Restart();
			Assert.False(SaveManager.IsFullVersion);
		}
	}

	[Fact]
	public void AddedProfileIsCurrentAndLoadedAfterRestart()
	{
		using (TestGame game = WithPlayer("Anna"))
		{
			// A new profile starts with a01 unlocked.
			Assert.True(SaveManager.Instance.ProfileData.GetLevelData("a01").LevelUnlocked);
			SaveManager.Instance.ProfileData.VillaMoneyAmount = 250;
			// Without SaveProfile the restart would not read back 250.
			SaveManager.Instance.SaveProfile();

			game.Restart();
			Assert.Equal("Anna", SaveManager.Instance.CurrentPlayer);
			Assert.Equal(250, SaveManager.Instance.ProfileData.VillaMoneyAmount);
		}
	}

	[Fact]
	public void SecondProfileIsAddedAndRemoved()
	{
		using (TestGame game = WithPlayer("Anna"))
		{
			SaveManager sm = SaveManager.Instance;
			sm.AddPlayer("Bea");
			sm.CurrentPlayer = "Bea";
			Assert.True(File.Exists(SaveFile(game, "Bea.profile")));
			// Anna is made current again before Bea is removed; after the restart neither Bea's
			// profile nor its backup file exists.
			sm.CurrentPlayer = "Anna";
			sm.RemovePlayer("Bea");

			game.Restart();
			LocalPlayerPrefs prefs = SaveManager.Instance.LocalPlayerPrefs;
			Assert.Equal(1, prefs.PlayerCount);
			Assert.Equal("Anna", prefs.PlayerName1);
			Assert.Equal("", prefs.PlayerName2);
			Assert.False(File.Exists(SaveFile(game, "Bea.profile")));
			Assert.False(File.Exists(SaveFile(game, "Bea.profile.bak")));
		}
	}

	[Fact]
	public void SettingsChangedThroughSaveManagerSurviveARestart()
	{
		using (TestGame game = WithPlayer("Anna"))
		{
			SaveManager sm = SaveManager.Instance;
			sm.ChangeMusicVolume(0.2f);
			sm.ChangeSoundVolume(0.3f);
			sm.ChangeVOVolume(0.4f);
			sm.MuteMusic(true);
			sm.MuteSound(true);
			sm.MuteVO(true);
			sm.ToggleTutorials(false);
			sm.ToggleProgressBars(true);
			// SaveSettings writes the changes so the restart reads them back.
			sm.SaveSettings();

			game.Restart();
			sm = SaveManager.Instance;
			Assert.Equal(0.2f, sm.MusicVolume);
			Assert.Equal(0.3f, sm.FXVolume);
			// Ambient follows the sound setting: ChangeSoundVolume(0.3f) gives both FX and ambient
			// 0.3, and MuteSound mutes both.
			Assert.Equal(0.3f, sm.AmbientVolume);
			Assert.Equal(0.4f, sm.VoVolume);
			Assert.True(sm.IsMuteMusic && sm.IsMuteFX && sm.IsMuteAmbient && sm.IsMuteVO);
			Assert.False(sm.AreTutorialsOn);
			Assert.True(sm.ProfileData.ProgressBars);
		}
	}

	[Fact]
	public void LevelTimeIsSavedOnQuitResumedAndDeleted()
	{
		using (TestGame game = WithPlayer("Anna"))
		{
			Application.LoadLevel("a01");
			game.WaitForScene("a01");
			game.Player.Command("click GameWorld");   // closes the briefing
			game.Player.Command("wait 1");
			game.Player.Command("click GameWorld");   // tap to start
			game.Player.Command("wait 2");
			// The time is kept to compare with the resumed level; after wait 2 it is past 1.5
			// seconds.
			float time = GameWorld.Instance.GameTime;
			Assert.True(time > 1.5f);

			game.Player.Command("quit");
			// The state file appears some time after quit, so the test polls for up to 5 seconds.
			Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(game.DataPath, "States", "Anna.state")), 5000));
			game.Restart();
			Assert.True(GameStateManager.Instance.PlayerStateExist("Anna"));
			// Load resumes the saved level; once loaded, the state file is gone and the game time
			// matches exactly.
			GameStateManager.Instance.Load();
			game.WaitForScene("a01");
			game.Player.Command("frames 3");
			Assert.Equal(time, GameWorld.Instance.GameTime);
			Assert.False(GameStateManager.Instance.PlayerStateExist("Anna"));
		}
	}

	[Fact]
	public void CorruptProfileIsReadFromItsBackupElseMadeAnewWithAWarning()
	{
		using (TestGame game = WithPlayer("Anna"))
		{
			SaveManager.Instance.ProfileData.VillaMoneyAmount = 250;
			SaveManager.Instance.SaveProfile();
			game.Player.Command("quit");

			// With only the main file broken, the backup gives back 250 and no warning is raised.
			File.WriteAllText(SaveFile(game, "Anna.profile"), "garbage");
			game.Restart();
			Assert.Equal(250, SaveManager.Instance.ProfileData.VillaMoneyAmount);
			Assert.False(SaveManager.ShowProfileFixWarning);
			game.Player.Command("quit");

			File.WriteAllText(SaveFile(game, "Anna.profile"), "garbage");
			File.WriteAllText(SaveFile(game, "Anna.profile.bak"), "garbage");
			game.Restart();
			// With both files broken, a new profile is made: money 0, a01 unlocked, and the
			// warning flag set.
			Assert.True(SaveManager.ShowProfileFixWarning);
			Assert.Equal(0, SaveManager.Instance.ProfileData.VillaMoneyAmount);
			Assert.True(SaveManager.Instance.ProfileData.GetLevelData("a01").LevelUnlocked);
			// The flag is static, so it is cleared here and does not carry into other tests.
			SaveManager.ShowProfileFixWarning = false;
		}
	}

	[Fact]
	public void RemovingTheCurrentLastPlayerClearsItAndQuitDoesNotWriteItBack()
	{
		using (TestGame game = WithPlayer("Anna"))
		{
			// Removing the current and only player clears CurrentPlayer to an empty string; after
			// the restart no profile is loaded and its file is gone.
			SaveManager.Instance.RemovePlayer("Anna");
			Assert.Equal("", SaveManager.Instance.CurrentPlayer);

			game.Restart();
			Assert.Equal(0, SaveManager.Instance.LocalPlayerPrefs.PlayerCount);
			Assert.Null(SaveManager.Instance.ProfileData);
			Assert.False(File.Exists(SaveFile(game, "Anna.profile")));
		}
	}

	[Fact]
	public void WithoutAPrefsFileTheOldPlayerPrefsAreImported()
	{
		using (TestGame game = new TestGame())
		{
			// No prefs file exists yet, so Start imports these keys; the imported count is 1, not
			// the stored 3.
			PlayerPrefs.SetString("playerName1", "Old");
			PlayerPrefs.SetString("currentPlayer", "Old");
			PlayerPrefs.SetInt("playerCount", 3);
			PlayerPrefs.Save();
			game.Start();
			Assert.Equal("Old", SaveManager.Instance.CurrentPlayer);
			Assert.Equal(1, SaveManager.Instance.LocalPlayerPrefs.PlayerCount);
			Assert.True(SaveManager.Instance.ProfileData.GetLevelData("a01").LevelUnlocked);

			// Once the prefs file exists, the old keys are not read again.
			PlayerPrefs.SetString("playerName2", "Later");
			PlayerPrefs.Save();
			// The new key is ignored because the prefs file now exists, so the second name stays
			// empty.
			game.Restart();
			Assert.Equal("", SaveManager.Instance.LocalPlayerPrefs.PlayerName2);
		}
	}
}
