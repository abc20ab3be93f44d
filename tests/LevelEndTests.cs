// A level's end and its pause menu, by typed commands through the level scenes as play/ builds
// them: the intro dialogue, the finish button, the outro, the summary and the ways on from it, the
// clock running out, the trophy notice, and the pause menu.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelEndTests
{
	static void Do(TestGame game, params string[] commands) { foreach (string c in commands) game.Player.Command(c); }

	/// <summary>The visible text at the path ending with the given object path, or null.</summary>
	static string Text(string path)
	{
		foreach (KeyValuePair<string, string> t in Player.VisibleTexts()) if (t.Key.EndsWith(path)) return t.Value;
		return null;
	}

	static int Value(string line) { return int.Parse(Text(line + "/value")); }

	/// <summary>A new player's first way to the map, then into the level as the map's Play loads it.</summary>
	static TestGame InLevel(string level)
	{
		TestGame game = new TestGame().Start();
		game.WaitForScene("mainMenu");
		Do(game, "type Anna", "click createStartButton", "click mmStartButton", "key Escape");
		game.WaitForScene("levelMenu");
		LoadingMenu.LoadLevel(level);
		game.WaitForScene(level);
		return game;
	}

	/// <summary>Taps through the intro dialogue (when the level has one), the briefing and "Tap to start".</summary>
	static void StartLevel(TestGame game)
	{
		if (IngameMenu.Instance.IsDialogueMenuActive) Do(game, "click GameWorld");
		Do(game, "click GameWorld", "wait 1", "click GameWorld");
		Assert.True(GameWorld.Instance.IsLevelStarted);
	}

	/// <summary>The level builder of "Level play" puts the Van in the level and a SortedRaycast on the
	/// main camera (taps on the level); until that is merged the test stands them in.</summary>
	static void VanUntilLevelPlay()
	{
		if (GameObject.Find("Van") != null || GameObject.Find("Van1") != null) return;
		GameObject van = new GameObject("Van");
		van.transform.position = new Vector3(200, -100, 0);
		van.AddComponent<Van>().m_ResgenInterval = 1e6f;
		if (Camera.main.GetComponent<SortedRaycast>() == null) Camera.main.gameObject.AddComponent<SortedRaycast>();
	}

	/// <summary>Scenes that other issues build; until they are merged the test stands in an empty one.</summary>
	static void SceneUntilMerged(string scene)
	{
		if (!Engine.HasScene(scene)) Engine.RegisterScene(scene, () => { });
	}

	/// <summary>Every goal met (what Goal calls when the last one completes), the finish button
	/// tapped, the outro (if any) tapped away, and the summary's count-up skipped with a tap.</summary>
	static void Finish(TestGame game)
	{
		VanUntilLevelPlay();
		GameWorld.Instance.OnLevelFinished();
		Do(game, "frames 1", "click finishButton");
		if (IngameMenu.Instance.IsDialogueMenuActive) Do(game, "click GameWorld");
		Do(game, "wait 3", "click GameWorld");
		Assert.True(IngameMenu.Instance.SummaryMenu.IsFullyShown);
	}

	[Fact]
	public void IntroDialogueShowsAndATapOrEscapeSkipsIt()
	{
		using (TestGame game = InLevel("a02"))
		{
			Assert.StartsWith("Logs and stones block the road", Text("dialogueText"));
			Do(game, "click GameWorld");
			Assert.Null(Text("dialogueText"));
			Assert.Equal("Stones in the Way", Text("briefingMenu(Clone)/title"));

			LoadingMenu.LoadLevel("a02");
			game.WaitForScene("a02");
			Do(game, "key Escape");
			Assert.Null(Text("dialogueText"));
			Assert.False(IngameMenu.Instance.MenuButton.PauseMenu.Visible);
		}
	}

	[Fact]
	public void FinishButtonAppearsByTheVanAndATapPlaysTheOutroThenTheSummary()
	{
		using (TestGame game = InLevel("a02"))
		{
			StartLevel(game);
			VanUntilLevelPlay();
			GameWorld.Instance.OnLevelFinished();
			Do(game, "frames 1");
			GameObject button = Player.FindActive("finishButton");
			GameObject van = GameObject.Find("Van") ?? GameObject.Find("Van1");
			Assert.Equal(van.transform.position.x - 8, button.transform.parent.position.x);

			Do(game, "click finishButton");
			Assert.StartsWith("The road is clear!", Text("dialogueText"));
			Assert.Null(Player.FindActive("finishButton"));
			Do(game, "click GameWorld");
			Assert.Equal("Level completed!", Text("ingameSubtitlesText"));
			Do(game, "wait 3");
			Assert.Equal("Success", Text("summarySuccessText"));
			Assert.Equal("Level time", Text("summaryTime/text"));
		}
	}

	[Fact]
	public void SummaryShowsTimeMedalScoreBonusesTotalAndMoneyAndATapSkipsTheCountUp()
	{
		using (TestGame game = InLevel("a02"))
		{
			StartLevel(game);
			Do(game, "wait 10");
			VanUntilLevelPlay();
			GameWorld.Instance.OnLevelFinished();
			Do(game, "frames 1", "click finishButton", "click GameWorld", "wait 3");
			Assert.Null(Text("summaryRewardFunds/value"));
			Do(game, "click GameWorld");
			Assert.Equal("Gold time!", Text("summaryTypeText"));
			Assert.Equal("0:09", Text("summaryTime/value"));
			foreach (string line in new[] { "summaryReward1", "summaryReward2", "summaryReward3", "summaryRewardTotal", "summaryRewardFunds" })
				Assert.NotNull(Text(line + "/value"));
			Assert.Equal("Well done!", Text("summaryBravoText"));
			Assert.Equal("Continue", Text("summaryContinueButton/label"));
		}
	}

	[Theory]
	[InlineData("a02", 0, "levelMenu")]
	[InlineData("a06", 0, "cutsceneMenu")]
	[InlineData("b04", 0, "paywall")]
	[InlineData("a02", 800, "villaMenu")]
	[InlineData("x01", 0, "CElevelMenu")]
	public void ContinueGoesToTheCutsceneThePaywallTheVillaOrTheMap(string level, int funds, string next)
	{
		SceneUntilMerged(next);
		using (TestGame game = InLevel(level))
		{
			SaveManager.Instance.ProfileData.VillaMoneyAmount = funds;
			StartLevel(game);
			Finish(game);
			Do(game, "click summaryContinueButton");
			game.WaitForScene(next);
		}
	}

	[Fact]
	public void RestartInTheSummaryReloadsTheLevel()
	{
		using (TestGame game = InLevel("a02"))
		{
			StartLevel(game);
			Finish(game);
			Do(game, "click summaryRestartButton");
			game.WaitForScene("a02");
			Assert.False(GameWorld.Instance.IsLevelFinished);
			Assert.StartsWith("Logs and stones", Text("dialogueText"));
		}
	}

	[Fact]
	public void TheNextLevelIsUnlockedAndMoneyBestTimeAndScoreAreSavedAndShownOnTheMap()
	{
		// Into a02 through its region's map, which the map shows again on the way back.
		using (TestGame game = new TestGame().Start())
		{
			game.WaitForScene("mainMenu");
			Do(game, "type Anna", "click createStartButton");
			SaveManager.Instance.ProfileData.GetLevelData("a02").LevelUnlocked = true;
			Do(game, "click mmStartButton", "key Escape");
			game.WaitForScene("levelMenu");
			Do(game, "click regionCountryside", "click regionCountryside", "click levelBtna02", "click levelBtna02");
			game.WaitForScene("a02");
			StartLevel(game);
			Do(game, "wait 10");
			Finish(game);
			int total = Value("summaryRewardTotal"), funds = Value("summaryRewardFunds");
			Do(game, "click summaryContinueButton");
			game.WaitForScene("levelMenu");
			Assert.Equal("Level 3", Text("levelInfo/title"));
			Do(game, "click levelBtna02");
			Assert.Equal("Best time: 0:09\\nBest score: " + total, Text("levelInfo/score"));

			game.Restart();
			game.WaitForScene("mainMenu");
			SaveData profile = SaveManager.Instance.ProfileData;
			Assert.Equal(funds, profile.VillaMoneyAmount);
			Assert.Equal(total, profile.GetLevelData("a02").BestLevelScore);
			Assert.True(profile.GetLevelData("a03").LevelUnlocked);
		}
	}

	[Fact]
	public void TheTrophyTheLevelEarnsShows()
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			VanUntilLevelPlay();
			GameWorld.Instance.OnLevelFinished();
			Do(game, "frames 1", "click finishButton", "wait 1");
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
			Do(game, "wait 181");
			Clock clock = IngameMenu.Instance.Clock;
			Assert.Equal(Clock.ELevelTimeState.Bronze, clock.LevelTimeState);
			Assert.Equal("0:00", Text("clockText"));
			Assert.Equal(new Color32(255, 0, 0, 255), (Color32)clock.GetComponent<GuiBehavior>().TMProLabel.color);
			Assert.False(GameWorld.Instance.IsLevelFinished);
			Do(game, "wait 5");
			Assert.True(GameWorld.Instance.GameTime > 185);

			Finish(game);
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
			Do(game, "wait " + seconds);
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

			Do(game, "click summaryRestartButton");
			game.WaitForScene("a02");
			StartLevel(game);
			Do(game, "wait 5");
			Finish(game);
			Assert.True(Value("summaryRewardTotal") < total);
			Assert.Equal(funds, Value("summaryRewardFunds"));
			Assert.Equal(funds, SaveManager.Instance.ProfileData.VillaMoneyAmount);
			Assert.Equal("Well done!", Text("summaryBravoText"));
		}
	}

	[Fact]
	public void MenuButtonAndEscapeOpenThePauseMenuAndStopTheClockAndResumeGoesOn()
	{
		using (TestGame game = InLevel("a01"))
		{
			StartLevel(game);
			Do(game, "click menuButton");
			Assert.Equal("Resume", Text("pauseButtonResume/label"));
			float time = GameWorld.Instance.GameTime;
			Do(game, "wait 3");
			Assert.Equal(time, GameWorld.Instance.GameTime);
			Do(game, "click pauseButtonResume", "wait 1");
			Assert.Null(Text("pauseButtonResume/label"));
			Assert.True(GameWorld.Instance.GameTime > time + 0.9f);

			Do(game, "key Escape");
			Assert.Equal("Resume", Text("pauseButtonResume/label"));
			Assert.Equal(0f, Time.timeScale);
			Do(game, "key Escape");
			Assert.Null(Text("pauseButtonResume/label"));
			Assert.Equal(1f, Time.timeScale);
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
			Do(game, "wait 2", "click menuButton", "click " + button);
			Assert.Equal(question, Text("confirmText"));
			Do(game, "click confirmNo");
			Assert.Null(Text("confirmText"));
			Assert.Equal("a01", Application.loadedLevelName);

			Do(game, "click " + button, "click confirmYes");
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
			Do(game, "click menuButton", "click pauseButtonSettings");
			Assert.Equal("Settings", Text("settingsTitle"));
			Do(game, "click settingsMusic");
			Assert.Equal("Music: Off 70%", Text("settingsMusic/label"));
			Do(game, "click settingsClose", "click pauseButtonResume");
			Assert.False(IngameMenu.Instance.MenuButton.PauseMenu.Visible);
		}
	}

	[Fact]
	public void MapInASpecialChapterLevelGoesToItsMap()
	{
		SceneUntilMerged("CElevelMenu");
		using (TestGame game = InLevel("x01"))
		{
			StartLevel(game);
			Do(game, "click menuButton", "click pauseButtonMap", "click confirmYes");
			game.WaitForScene("CElevelMenu");
		}
	}
}
