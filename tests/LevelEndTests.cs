// A level's end and its pause menu, by typed commands through the level scenes as play/ builds
// them: the intro dialogue, the level played to its end by taps on its goal objects, the finish
// button, the outro, the summary and the ways on from it, the clock running out, the trophy notice,
// and the pause menu; then the summary's rules.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

public class LevelEndTests
{
	static int Value(string line) { return int.Parse(Text(line + "/value")); }

	/// <summary>A new player's first way to the map, then into the level as the map's Play loads it.</summary>
	static TestGame InLevel(string level)
	{
		TestGame game = InMenu();
		game.Do("click mmStartButton", "key Escape");
		game.WaitForScene("levelMenu");
		LoadingMenu.LoadLevel(level);
		game.WaitForScene(level);
		return game;
	}

	/// <summary>Taps through the intro dialogue (when the level has one), the briefing and "Tap to
	/// start" on the Van: a tap in the middle of the level would land on a goal object there.</summary>
	static void StartLevel(TestGame game)
	{
		if (IngameMenu.Instance.IsDialogueMenuActive) game.Do("click Van");
		game.Do("click Van", "wait 1", "click Van");
		Assert.True(GameWorld.Instance.IsLevelStarted);
	}

	/// <summary>Taps each goal's objects in turn as a player (on a01 and a02 each costs a tool),
	/// waiting for the Van's supplies when no tool is left.</summary>
	static void TapTheGoals(TestGame game)
	{
		foreach (string goal in Singleton<LevelManager>.Instance.CurrentLevel.Goal.Where(g => g != ""))
		{
			string[] g = goal.Split(' ');
			for (int i = 1; i <= int.Parse(g[2]); i++)
			{
				for (int s = 0; s < 20 && ResourceManager.Instance.GetResource(ResourceType.Tool) == 0; s++) game.Do("wait 1");
				game.Do("click " + g[1] + i);
			}
		}
	}

	/// <summary>Waits for the workers until the finish button shows.</summary>
	static GameObject WaitForTheFinishButton(TestGame game)
	{
		for (int s = 0; s < 30 && Player.FindActive("finishButton") == null; s++) game.Do("wait 1");
		return Player.FindActive("finishButton");
	}

	/// <summary>Plays the level until every goal is met and the finish button shows.</summary>
	static void PlayToTheEnd(TestGame game)
	{
		TapTheGoals(game);
		Assert.NotNull(WaitForTheFinishButton(game));
	}

	/// <summary>The finish button tapped, the outro (if any) tapped away, and the summary's count-up
	/// skipped with a tap.</summary>
	static void ToTheSummary(TestGame game)
	{
		game.Do("click finishButton");
		if (IngameMenu.Instance.IsDialogueMenuActive) game.Do("click Van");
		game.Do("wait 3", "click summaryMenu(Clone)");
		Assert.True(IngameMenu.Instance.SummaryMenu.IsFullyShown);
	}

	/// <summary>For the summary's rules: every goal taken as met (what Goal calls when the last one
	/// completes), then on to the whole summary.</summary>
	static void Finish(TestGame game)
	{
		GameWorld.Instance.OnLevelFinished();
		game.Do("frames 1");
		ToTheSummary(game);
	}

	[Fact]
	public void IntroDialogueShowsAndATapOrEscapeSkipsIt()
	{
		using (TestGame game = InLevel("a02"))
		{
			Assert.StartsWith("Logs and stones block the road", Text("dialogueText"));
			game.Do("click Van");
			Assert.Null(Text("dialogueText"));
			Assert.Equal("Stones in the Way", Text("briefingMenu(Clone)/title"));

			LoadingMenu.LoadLevel("a02");
			game.WaitForScene("a02");
			game.Do("key Escape");
			Assert.Null(Text("dialogueText"));
			Assert.False(IngameMenu.Instance.MenuButton.PauseMenu.Visible);
		}
	}

	[Fact]
	public void FinishButtonAppearsByTheVanWhenEveryGoalIsMetAndATapPlaysTheOutroThenTheSummary()
	{
		using (TestGame game = InLevel("a02"))
		{
			StartLevel(game);
			TapTheGoals(game);
			Assert.Null(Player.FindActive("finishButton"));
			GameObject button = WaitForTheFinishButton(game);
			Assert.True(IngameMenu.Instance.Goals.All(g => g.Completed));
			Assert.Equal(GameObject.Find("Van").transform.position.x - 8, button.transform.parent.position.x);

			game.Do("click finishButton");
			Assert.StartsWith("The road is clear!", Text("dialogueText"));
			Assert.Null(Player.FindActive("finishButton"));
			game.Do("click Van");
			Assert.Equal("Level completed!", Text("ingameSubtitlesText"));
			game.Do("wait 3");
			Assert.Equal("Success", Text("summarySuccessText"));
			Assert.Equal("Level time", Text("summaryTime/text"));
		}
	}

	[Fact]
	public void SummaryShowsTimeMedalScoreBonusesTotalAndMoneyAndATapSkipsTheCountUp()
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			PlayToTheEnd(game);
			game.Do("click finishButton", "wait 3");
			Assert.Null(Text("summaryRewardFunds/value"));
			game.Do("click summaryMenu(Clone)");
			Assert.Equal("Gold time!", Text("summaryTypeText"));
			Assert.Matches("^0:[0-5][0-9]$", Text("summaryTime/value"));
			Assert.Equal(450, Value("summaryReward1"));
			foreach (string line in new[] { "summaryReward2", "summaryReward3", "summaryRewardTotal", "summaryRewardFunds" })
				Assert.NotNull(Text(line + "/value"));
			Assert.Equal("Well done!", Text("summaryBravoText"));
			Assert.Equal("Continue", Text("summaryContinueButton/label"));
		}
	}

	[Fact]
	public void ContinueGoesToTheMapWithTheNextLevelUnlockedAndMoneyBestTimeAndScoreSaved()
	{
		// A new player's way into a01 through the map, which the map shows again on the way back.
		using (TestGame game = new TestGame().Start())
		{
			game.WaitForScene("mainMenu");
			game.Do("type Anna", "click createStartButton", "click mmStartButton", "key Escape");
			game.WaitForScene("levelMenu");
			game.Do("click regionCountryside", "click regionCountryside", "click levelPlayButton");
			game.WaitForScene("a01");
			StartLevel(game);
			PlayToTheEnd(game);
			ToTheSummary(game);
			string time = Text("summaryTime/value");
			int total = Value("summaryRewardTotal"), funds = Value("summaryRewardFunds");
			game.Do("click summaryContinueButton");
			game.WaitForScene("levelMenu");
			Assert.Equal("Level 2", Text("levelInfo/title"));
			game.Do("click levelBtna01");
			Assert.Equal("Best time: " + time + "\\nBest score: " + total, Text("levelInfo/score"));

			game.Restart();
			game.WaitForScene("mainMenu");
			SaveData profile = SaveManager.Instance.ProfileData;
			Assert.Equal(funds, profile.VillaMoneyAmount);
			Assert.Equal(total, profile.GetLevelData("a01").BestLevelScore);
			Assert.True(profile.GetLevelData("a02").LevelUnlocked);
		}
	}

	/// <summary>After the map: a cutscene, the paywall after b04 without the full game, the villa
	/// once the money buys its first upgrade, the special chapter's map.</summary>
	[Theory]
	[InlineData("a06", 0, "cutsceneMenu")]
	[InlineData("b04", 0, "paywall")]
	[InlineData("a02", 800, "villaMenu")]
	[InlineData("x01", 0, "CElevelMenu")]
	public void ContinueGoesFirstToTheCutsceneThePaywallTheVillaOrTheSpecialMap(string level, int funds, string next)
	{
		using (TestGame game = InLevel(level))
		{
			SaveManager.Instance.ProfileData.VillaMoneyAmount = funds;
			StartLevel(game);
			Finish(game);
			game.Do("click summaryContinueButton");
			game.WaitForScene(next);
		}
	}

	[Fact]
	public void RestartInTheSummaryReloadsTheLevel()
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			PlayToTheEnd(game);
			ToTheSummary(game);
			game.Do("click summaryRestartButton");
			game.WaitForScene("a01");
			Assert.False(GameWorld.Instance.IsLevelFinished);
			Assert.Equal("A Fresh Start", Text("briefingMenu(Clone)/title"));
			Assert.Equal("Clear 0 of 3 log piles", Text("goalMenu(Clone)/goal(Clone)/goalText"));
		}
	}

	[Fact]
	public void TheTrophyTheLevelEarnsShows()
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			PlayToTheEnd(game);
			game.Do("click finishButton", "wait 1");
			Assert.Equal("First Steps", Text("trophyText"));
			Assert.Equal(3, SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealA01"));
		}
	}

	[Fact]
	public void WhenTheClockRunsOutItTurnsRedAndTheLevelGoesOnToAResultWithoutATimeMedal()
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			game.Do("wait 181");
			Clock clock = IngameMenu.Instance.Clock;
			Assert.Equal(Clock.ELevelTimeState.Bronze, clock.LevelTimeState);
			Assert.Equal("0:00", Text("clockText"));
			Assert.Equal(new Color32(255, 0, 0, 255), (Color32)clock.GetComponent<GuiBehavior>().TMProLabel.color);
			Assert.False(GameWorld.Instance.IsLevelFinished);

			PlayToTheEnd(game);
			ToTheSummary(game);
			Assert.Equal("Level completed", Text("summaryTypeText"));
			Assert.Equal("summaryAwardBronze", IngameMenu.Instance.SummaryMenu.transform.FindChild("summaryAward").GetComponent<SpriteRenderer>().sprite.name);
			Assert.Equal(0, Value("summaryReward2"));
		}
	}

	/// <summary>The medal follows the clock: gold until the expert time is used up, then silver until
	/// the level's time is; the time bonuses add 20% and 30% of the score.</summary>
	[Theory]
	[InlineData(10, "Gold time!", 1500)]
	[InlineData(150, "Silver time!", 1200)]
	public void MedalByTimeAndTheLevelScoreWithItsTimeBonuses(int seconds, string medal, int levelScore)
	{
		using (TestGame game = InLevel("a02"))
		{
			StartLevel(game);
			game.Do("wait " + seconds);
			GameWorld.Instance.addToScore(1000);
			Finish(game);
			Assert.Equal(medal, Text("summaryTypeText"));
			Assert.Equal(levelScore, Value("summaryReward1"));
		}
	}

	[Fact]
	public void TotalIsTheSumOfTheLinesWithCashCountedOnceInTheResourcesLeft()
	{
		using (TestGame game = InLevel("b02"))
		{
			StartLevel(game);
			ResourceManager res = Singleton<ResourceManager>.Instance;
			int left = 0;
			for (int i = 0; i < 4; i++) left += res.GetResource((ResourceType)i);
			int cash = res.GetResource(ResourceType.Cash);
			Assert.True(cash > 0);
			Finish(game);
			Assert.Equal(left * 10 + cash, Value("summaryReward3"));
			Assert.Equal(Value("summaryReward1") + Value("summaryReward2") + Value("summaryReward3"), Value("summaryRewardTotal"));
		}
	}

	[Fact]
	public void MoneyIsPaidForAScoreOnlyOnce()
	{
		using (TestGame game = InLevel("a02"))
		{
			StartLevel(game);
			Finish(game);
			int total = Value("summaryRewardTotal");
			Assert.Equal((total + 9) / 10, SaveManager.Instance.ProfileData.VillaMoneyAmount);
			int funds = SaveManager.Instance.ProfileData.VillaMoneyAmount;

			game.Do("click summaryRestartButton");
			game.WaitForScene("a02");
			StartLevel(game);
			game.Do("wait 5");
			Finish(game);
			Assert.True(Value("summaryRewardTotal") < total);
			Assert.Equal(funds, Value("summaryRewardFunds"));
			Assert.Equal(funds, SaveManager.Instance.ProfileData.VillaMoneyAmount);
			Assert.Equal("Well done!", Text("summaryBravoText"));
		}
	}

	/// <summary>The developer's score beaten again on a replay: a new best is still saved, paid for
	/// and sent to the leaderboard.</summary>
	[Fact]
	public void ANewBestOverTheDevScoreOnAReplayIsSavedPaidAndReported()
	{
		using (TestGame game = InLevel("a02"))
		{
			SaveData.ProfileLevelData data = SaveManager.Instance.ProfileData.GetLevelData("a02");
			data.DevScoreBeaten = true;
			data.BestLevelScore = 2000;
			StartLevel(game);
			GameWorld.Instance.addToScore(2000);
			int from = Debug.Lines.Count;
			Finish(game);
			Assert.Equal("You beat the developer's score!", Text("summaryBravoText"));
			int total = Value("summaryRewardTotal");
			Assert.Equal(total, data.BestLevelScore);
			Assert.Equal((total - 2000 + 9) / 10, SaveManager.Instance.ProfileData.VillaMoneyAmount);
			Assert.Contains("Score failed to report!", Debug.Lines.Skip(from));
		}
	}

	/// <summary>In the special chapter the developer-record achievement is reported (and, with no
	/// sign-in, queued for retry) only with the tenth record, which unlocks the trophy.</summary>
	[Fact]
	public void ASpecialChapterDevRecordIsReportedOnlyWithTheTenth()
	{
		using (TestGame game = InLevel("x01"))
		{
			SaveData profile = SaveManager.Instance.ProfileData;
			Queue<string> retries = (Queue<string>)typeof(SocialManager).GetField("m_AchievementsToUnlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SocialManager.Instance);
			StartLevel(game);
			GameWorld.Instance.addToScore(7000);
			Finish(game);
			Assert.Equal(1, profile.TrophyCEDevRecordCount);
			Assert.DoesNotContain("trophyCEDevScore", retries);

			game.Do("click summaryRestartButton");
			game.WaitForScene("x01");
			profile.GetLevelData("x01").DevScoreBeaten = false;
			profile.TrophyCEDevRecordCount = 9;
			StartLevel(game);
			GameWorld.Instance.addToScore(7000);
			Finish(game);
			Assert.Equal(3, profile.GetTrophyLevel("trophyCEDevScore"));
			Assert.Contains("trophyCEDevScore", retries);
		}
	}

	[Fact]
	public void MenuButtonAndEscapeOpenThePauseMenuAndStopTheClockAndResumeGoesOn()
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			game.Do("click menuButton");
			Assert.Equal("Resume", Text("pauseButtonResume/label"));
			float time = GameWorld.Instance.GameTime;
			game.Do("wait 3");
			Assert.Equal(time, GameWorld.Instance.GameTime);
			game.Do("click pauseButtonResume", "wait 1");
			Assert.Null(Text("pauseButtonResume/label"));
			Assert.True(GameWorld.Instance.GameTime > time + 0.9f);

			game.Do("key Escape");
			Assert.Equal("Resume", Text("pauseButtonResume/label"));
			Assert.Equal(0f, Time.timeScale);
			game.Do("key Escape");
			Assert.Null(Text("pauseButtonResume/label"));
			Assert.Equal(1f, Time.timeScale);

			// Paused and resumed while the finish hint shows, the clock goes on and the finish ends in the summary.
			PlayToTheEnd(game);
			Assert.StartsWith("All goals are done!", Text("tutorialText"));
			game.Do("key Escape", "click pauseButtonResume");
			Assert.Equal(1f, Time.timeScale);
			game.Do("click finishButton", "wait 3");
			Assert.Equal("Success", Text("summarySuccessText"));
		}
	}

	[Theory]
	[InlineData("pauseButtonRestart", "Start this level\\nagain from the beginning?", "a01")]
	[InlineData("pauseButtonMap", "Leave the level and go\\nback to the map?", "levelMenu")]
	[InlineData("pauseButtonMainMenu", "Leave the level and go\\nto the main menu?", "mainMenu")]
	[InlineData("pauseUnlockNowButton", "Leave the level and go\\nto the main menu?", "paywall")]
	public void PauseButtonsAskFirstThenGo(string button, string question, string next)
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			game.Do("wait 2", "click menuButton", "click " + button);
			Assert.Equal(question, Text("confirmText"));
			game.Do("click confirmNo");
			Assert.Null(Text("confirmText"));
			Assert.Equal("a01", Application.loadedLevelName);

			game.Do("click " + button, "click confirmYes");
			game.WaitForScene(next);
			Assert.Equal(1f, Time.timeScale);
			if (next == "a01") Assert.True(GameWorld.Instance.GameTime < 1);
		}
	}

	[Fact]
	public void PauseSettingsOpenTheSettingsAndCloseBackToThePauseMenu()
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			game.Do("click menuButton", "click pauseButtonSettings");
			Assert.Equal("Settings", Text("settingsTitle"));
			game.Do("click settingsMusic");
			Assert.Equal("Music: Off 70%", Text("settingsMusic/label"));
			game.Do("click settingsClose", "click pauseButtonResume");
			Assert.False(IngameMenu.Instance.MenuButton.PauseMenu.Visible);
		}
	}

	[Fact]
	public void MapInASpecialChapterLevelGoesToItsMap()
	{
		using (TestGame game = InLevel("x01"))
		{
			StartLevel(game);
			game.Do("click menuButton", "click pauseButtonMap", "click confirmYes");
			game.WaitForScene("CElevelMenu");
		}
	}
}
