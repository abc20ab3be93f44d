// The special chapter's map (CElevelMenu) as play/ builds it, reached by the main menu's Extras
// button: locked until e10 is completed, then its "x" levels, the CE intro before the first x01, its
// Trophies, Main menu and Escape buttons. Completed levels are set in the profile as the summary
// sets them.
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestGame;

public class CEMapTests
{
	/// <summary>What the summary records for a completed level: done, the next one unlocked and selected.</summary>
	static void Completed(string level, string next)
	{
		SaveData profile = SaveManager.Instance.ProfileData;
		profile.GetLevelData(level).LevelCompleted = true;
		profile.GetLevelData(next).LevelUnlocked = true;
		profile.GetLevelData(next).LevelJustUnlocked = true;
		profile.SelectedLevel = next;
	}

	static void OpenCEMap(TestGame game)
	{
		game.Do("click mmExtrasButton");
		game.WaitForScene("CElevelMenu");
	}

	[Fact]
	public void ExtrasOpensTheCEMapWhichShowsItsLockedMessageUntilE10IsCompleted()
	{
		using (TestGame game = InMenu())
		{
			OpenCEMap(game);
			Assert.Equal("Finish the main story to open this chapter.", Text("levelInfo/subtitle"));
			Assert.Null(Player.FindActive("levelBtnx01"));
			Assert.Null(Player.FindActive("levelPlayButton"));
		}
	}

	[Fact]
	public void AfterE10TheFirstStartOfX01PlaysTheCEIntroAndLaterStartsGoStraightToIt()
	{
		using (TestGame game = InMenu())
		{
			Completed("e10", "x01");
			OpenCEMap(game);
			Assert.Equal("Strange Lights", Text("levelInfo/subtitle"));
			game.Do("click levelPlayButton");
			game.WaitForScene("cutsceneMenu");
			game.Do("key Escape");
			game.WaitForScene("x01");

			game.Do("quit");
			Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(game.DataPath, "States", "Anna.state")), 5000));
			game.Restart();
			game.WaitForScene("mainMenu");
			OpenCEMap(game);
			game.Do("click levelBtnx01");
			game.WaitForScene("x01");
		}
	}

	[Fact]
	public void CompletingAnXLevelUnlocksTheNextOnTheCEMap()
	{
		using (TestGame game = InMenu())
		{
			Completed("e10", "x01");
			Completed("x01", "x03");
			OpenCEMap(game);
			Assert.NotNull(Player.FindActive("levelBtnx03"));
			Assert.Null(Player.FindActive("levelBtnx09"));
			Assert.Equal("Sneaking In", Text("levelInfo/subtitle"));
			Assert.False(SaveManager.Instance.ProfileData.GetLevelData("x03").LevelJustUnlocked);
		}
	}

	[Fact]
	public void TrophiesAskForCEtrophyMenuOnTheCEMapAndTrophyMenuOnTheMainMapAndAreRefusedAsUnknownScenes()
	{
		using (TestGame game = InMenu())
		{
			OpenCEMap(game);
			game.Do("click levelTrophiesButton");
			Assert.Contains("log Error: Level 'CEtrophyMenu' (-1) couldn't be loaded", game.Output.ToString());
			Assert.Equal("CElevelMenu", Application.loadedLevelName);

			game.Do("key Escape", "click confirmYes");
			game.WaitForScene("mainMenu");
			game.Do("click mmStartButton", "key Escape");
			game.WaitForScene("levelMenu");
			game.Do("click levelTrophiesButton");
			Assert.Contains("log Error: Level 'trophyMenu' (-1) couldn't be loaded", game.Output.ToString());
			Assert.Equal("levelMenu", Application.loadedLevelName);
		}
	}

	[Fact]
	public void MainMenuAndEscapeAskBeforeLoadingTheMainMenu()
	{
		using (TestGame game = InMenu())
		{
			OpenCEMap(game);
			game.Do("click levelMainMenuButton");
			Assert.Equal("Go back to the main menu?", Text("confirmText"));
			game.Do("click confirmNo", "key Escape");
			Assert.Equal("CElevelMenu", Application.loadedLevelName);
			Assert.Equal("Go back to the main menu?", Text("confirmText"));
			game.Do("click confirmYes");
			game.WaitForScene("mainMenu");
		}
	}

	/// <summary>An unlocked e10 is not enough: it must be completed. Then x01 alone is open, even for a
	/// profile that never had it unlocked, and Play shows once an x level is selected.</summary>
	[Fact]
	public void CEContentOpensOnlyOnceE10IsCompletedWithX01Open()
	{
		using (TestGame game = InMenu())
		{
			SaveManager.Instance.ProfileData.GetLevelData("e10").LevelUnlocked = true;
			OpenCEMap(game);
			Assert.Null(Player.FindActive("levelBtnx01"));

			game.Do("click levelMainMenuButton", "click confirmYes");
			game.WaitForScene("mainMenu");
			SaveManager.Instance.ProfileData.GetLevelData("e10").LevelCompleted = true;
			OpenCEMap(game);
			Assert.NotNull(Player.FindActive("levelBtnx01"));
			Assert.Null(Player.FindActive("levelBtnx03"));
			Assert.Null(Player.FindActive("levelPlayButton"));
			game.Do("click levelBtnx01");
			Assert.NotNull(Player.FindActive("levelPlayButton"));
			Assert.Equal("Strange Lights", Text("levelInfo/subtitle"));
		}
	}
}
