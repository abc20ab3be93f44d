// From the start to the main menu, and the profile and settings dialogs: typed commands through
// the scenes as play/ builds them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class MenuTests
{
	/// <summary>
	/// Treats a null from Text as nothing shown at that path, so this checks presence, not content.
	/// </summary>
	static bool Visible(string path) { return Text(path) != null; }

	[Fact]
	public void FirstStartAsksForANameThenWelcomesThePlayerAgainAfterARestart()
	{
		// Started without InMenu, so no player exists yet and the main menu opens on the name
		// dialog.
		using (TestGame game = new TestGame().Start())
		{
			game.WaitForScene("mainMenu");
			Assert.True(Visible("createName"));
			// Start with no name typed makes no profile, so the count stays 0.
			game.Do("click createStartButton");
			Assert.Equal(0, SaveManager.Instance.LocalPlayerPrefs.PlayerCount);
			game.Do("type Anna", "click createStartButton");
			Assert.Equal("Welcome, Anna!", Text("mmWelcome"));

			// Restart keeps the saved data, so the name is read back, the name dialog stays closed
			// and the start button reads Play.
			game.Restart();
			game.WaitForScene("mainMenu");
			Assert.Equal("Welcome, Anna!", Text("mmWelcome"));
			Assert.False(Visible("createName"));
			Assert.Equal("Play", Text("mmStartButton/label"));
		}
	}

	[Fact]
	public void StartPlaysTheIntroOnceThenGoesToTheLevelMap()
	{
		// InMenu opens the main menu with one player, Anna by default, as the later slot and
		// welcome checks show.
		using (TestGame game = InMenu())
		{
			game.Do("click mmStartButton");
			game.WaitForScene("cutsceneMenu");
			// Escape skips the intro, and the level map opens with IntroViewed already stored in
			// the profile.
			game.Do("key Escape");
			game.WaitForScene("levelMenu");
			Assert.True(SaveManager.Instance.ProfileData.IntroViewed);

			game.Restart();
			game.WaitForScene("mainMenu");
			// After the restart the saved IntroViewed flag sends Start straight to levelMenu
			// without cutsceneMenu.
			game.Do("click mmStartButton");
			game.WaitForScene("levelMenu");
		}
	}

	[Fact]
	public void CreditsTurnPagesAndCloseWithBackOrEscape()
	{
		using (TestGame game = InMenu())
		{
			game.Do("click mmCreditsButton");
			// The credits text is an instantiated copy, hence the (Clone) suffix; its first page
			// is kept to compare after the tap.
			string first = Text("creditsText(Clone)");
			Assert.NotNull(first);
			game.Do("click background");
			Assert.NotEqual(first, Text("creditsText(Clone)"));
			// The wait lets the closing finish before the back button's label is checked.
			game.Do("click btnBack", "wait 1");
			Assert.False(Visible("btnBack/label"));
			game.Do("click mmCreditsButton", "key Escape", "wait 1");
			Assert.False(Visible("btnBack/label"));

			// The menu has its input back.
			game.Do("click mmOptionsButton");
			Assert.True(Visible("settingsClose/label"));
		}
	}

	/// <summary>While a dialog is open the menu behind it takes no tap, also frames after it opened.</summary>
	[Fact]
	public void MenuBehindAnOpenDialogTakesNoTap()
	{
		using (TestGame game = InMenu())
		{
			// The frames between the two clicks make the Start tap land after the dialog has
			// settled, not in its opening frame.
			game.Do("click mmOptionsButton", "frames 2", "click mmStartButton", "frames 2");
			// Still being on mainMenu shows the Start tap went nowhere.
			Assert.Equal("mainMenu", Application.loadedLevelName);
			Assert.True(Visible("settingsClose/label"));
		}
	}

	[Fact]
	public void EscapeClosesTheTopLayerAndOnlyThenAsksToQuit()
	{
		using (TestGame game = InMenu())
		{
			// The first Escape closes only the player dialog; no quit question appears yet.
			game.Do("click mmChangePlayerButton", "key Escape");
			Assert.False(Visible("playerSlot1/label"));
			Assert.False(Visible("confirmText"));

			// With no layer left open, Escape now asks to quit; No closes the question and leaves
			// Quit false.
			game.Do("key Escape");
			Assert.True(Visible("confirmText"));
			game.Do("click confirmNo");
			Assert.False(Visible("confirmText"));
			Assert.False(game.Player.Quit);

			game.Do("key Escape", "click confirmYes");
			Assert.True(game.Player.Quit);
		}
	}

	[Fact]
	public void MenuButtonsReachTheStoreThePromotionAndSignIn()
	{
		using (TestGame game = InMenu())
		{
			// Only log lines written after this count are checked, so earlier start-up lines
			// cannot satisfy the assertions.
			int seen = UnityEngine.Debug.Lines.Count;
			game.Do("click mmAMRateMe", "click mmAMPromoButton", "click mmAMMoreGamesButton", "click mmGoogleAchievementsButton", "click mmGoogleLeaderboardsButton");
			string log = string.Join("\n", UnityEngine.Debug.Lines.Skip(seen));
			Assert.Contains("rating page opens", log);
			Assert.Contains("newsletter opens", log);
			Assert.Contains("more games page", log);
			// Each of the two Google buttons tries to sign in and logs one failure, hence exactly
			// 2.
			Assert.Equal(2, System.Text.RegularExpressions.Regex.Matches(log, "Google Play Games: sign-in fails").Count);
			Assert.DoesNotContain("Exception", log);
			Assert.False(SparkPromoManager.Instance.IsActiveUI);

			game.Do("click mmUnlockNowButton");
			game.WaitForScene("paywall");
		}
	}

	[Fact]
	public void SecondPlayerIsListedAndSelectingSwitchesWelcomeAndVilla()
	{
		using (TestGame game = InMenu())
		{
			// Anna gets a pond upgrade saved before Bob is made, so switching back can show it.
			SaveManager.Instance.ProfileData.AddUpgrade("villaUpPond1");
			SaveManager.Instance.SaveProfile();
			game.Do("click mmChangePlayerButton", "click playerNewButton", "type Bob", "click createStartButton");
			Assert.Equal("Welcome, Bob!", Text("mmWelcome"));
			// The element reports the current profile's level: 0 for the new Bob, 1 again once
			// Anna is selected.
			VillaUpgradeElement pond = VillaUpgradeElement.AllUpgrades.First(e => e.name == "villaUpPond");
			Assert.Equal(0, pond.UpgradeLevel);

			game.Do("click mmChangePlayerButton");
			Assert.Equal("Anna", Text("playerSlot1/label"));
			Assert.Equal("Bob", Text("playerSlot2/label"));
			game.Do("click playerSlot1", "click playerSelectButton");
			Assert.Equal("Welcome, Anna!", Text("mmWelcome"));
			Assert.Equal(1, pond.UpgradeLevel);
		}
	}

	[Fact]
	public void DuplicateNameShowsTheMessageAndMakesNoProfile()
	{
		using (TestGame game = InMenu())
		{
			// ANNA differs from Anna only in case and is still refused, so no second profile is
			// made.
			game.Do("click mmChangePlayerButton", "click playerNewButton", "type ANNA", "click createStartButton");
			// Text shows newlines as a backslash and n, so the localised message is compared in
			// that form.
			Assert.Equal(Singleton<LangManager>.Instance.GetTextWithNewLines("profileNotUnique").Replace("\n", "\\n"), Text("messageText"));
			Assert.Equal(1, SaveManager.Instance.LocalPlayerPrefs.PlayerCount);
			game.Do("click messageOk");
			Assert.False(Visible("messageText"));
		}
	}

	[Fact]
	public void DeletingAPlayerAsksFirstAndKeepsItOnNo()
	{
		using (TestGame game = InMenu())
		{
			game.Do("click mmChangePlayerButton", "click playerNewButton", "type Bob", "click createStartButton", "click mmChangePlayerButton");
			game.Do("click playerDelete1", "click confirmNo");
			Assert.Equal(2, SaveManager.Instance.LocalPlayerPrefs.PlayerCount);
			game.Do("click playerDelete1", "click confirmYes");
			Assert.Equal(1, SaveManager.Instance.LocalPlayerPrefs.PlayerCount);
			// Deleting slot 1 moves Bob up into the first name.
			Assert.Equal("Bob", SaveManager.Instance.LocalPlayerPrefs.PlayerName1);
			Assert.Equal("Bob", Text("playerSlot1/label"));
		}
	}

	[Fact]
	public void FiveProfilesAtMostAndRemovingAMiddleOneMovesTheRestUp()
	{
		using (TestGame game = InMenu("P1"))
		{
			// Tries P2 to P6, six names with P1; only five are kept, so P6 is refused and P5 stays
			// current.
			for (int i = 2; i <= 6; i++) game.Do("click mmChangePlayerButton", "click playerNewButton", "type P" + i, "click createStartButton");
			LocalPlayerPrefs prefs = SaveManager.Instance.LocalPlayerPrefs;
			Assert.Equal(5, prefs.PlayerCount);
			Assert.Equal("P5", SaveManager.Instance.CurrentPlayer);
			// Escape closes the layer left over from the last attempt, so the next click reaches
			// the main menu.
			game.Do("key Escape");

			game.Do("click mmChangePlayerButton", "click playerDelete3", "click confirmYes");
			// Removing P3 moves P4 and P5 up one slot and leaves slot 5 as an empty string.
			Assert.Equal(new[] { "P1", "P2", "P4", "P5", "" }, new[] { prefs.PlayerName1, prefs.PlayerName2, prefs.PlayerName3, prefs.PlayerName4, prefs.PlayerName5 });
			Assert.Equal(4, prefs.PlayerCount);
		}
	}

	[Fact]
	public void OptionsChangesAreKeptAfterARestart()
	{
		using (TestGame game = InMenu())
		{
			// One click mutes music and one lowers the sound volume by a step, which ends at 0.6.
			game.Do("click mmOptionsButton", "click settingsMusic", "click settingsSoundDown", "click settingsClose");
			game.Restart();
			game.WaitForScene("mainMenu");
			Assert.True(SaveManager.Instance.IsMuteMusic);
			Assert.Equal(0.6f, SaveManager.Instance.FXVolume, 3);
			// The running AudioManager is muted too, not only the stored setting.
			Assert.True(Singleton<AudioManager>.Instance.MuteMusic);
		}
	}
}
