// The level map as play/ builds it: into a level through the map, and the level left on quit
// resumed from the main menu's Start, by typed commands across restarts.
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using static TestGame;

public class LevelMapTests
{
	/// <summary>Quits (the level's state is saved on a thread) and starts again at the main menu.</summary>
	static void QuitAndRestart(TestGame game)
	{
		game.Do("quit");
		Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(game.DataPath, "States", "Anna.state")), 5000));
		game.Restart();
		game.WaitForScene("mainMenu");
	}

	/// <summary>A new player's first way to the map: Start, the intro skipped.</summary>
	static TestGame OnMap()
	{
		TestGame game = InMenu();
		game.Do("click mmStartButton", "key Escape");
		game.WaitForScene("levelMenu");
		return game;
	}

	[Fact]
	public void LevelLeftOnQuitIsOfferedAtStartResumedOnceAndDroppedOnNo()
	{
		using (TestGame game = OnMap())
		{
			game.Do("click regionCountryside", "click regionCountryside", "click levelPlayButton");
			game.WaitForScene("a01");
			game.Do("click GameWorld", "wait 1", "click GameWorld", "wait 3");
			float time = GameWorld.Instance.GameTime;
			Assert.True(time > 2.5f);

			QuitAndRestart(game);
			game.Do("click mmStartButton", "click confirmYes");
			game.WaitForScene("a01");
			Assert.Equal(time, GameWorld.Instance.GameTime);
			Assert.False(GameStateManager.Instance.PlayerStateExist("Anna"));

			QuitAndRestart(game);
			game.Do("click mmStartButton", "click confirmNo");
			game.WaitForScene("levelMenu");
			Assert.False(GameStateManager.Instance.PlayerStateExist("Anna"));
		}
	}

	[Fact]
	public void LockedLevelIsNotOnTheMapAndATapSelectsALevelBeforeASecondTapPlaysIt()
	{
		using (TestGame game = OnMap())
		{
			game.Do("click regionCountryside", "click regionCountryside");
			Assert.NotNull(Player.FindActive("levelBtna01"));
			Assert.Null(Player.FindActive("levelBtna02"));

			// Escape closes the map, then asks before leaving for the main menu.
			SaveManager.Instance.ProfileData.GetLevelData("a02").LevelUnlocked = true;
			game.Do("key Escape", "key Escape", "click confirmYes");
			game.WaitForScene("mainMenu");
			game.Do("click mmStartButton");
			game.WaitForScene("levelMenu");
			game.Do("click levelBtna02");
			Assert.Equal("levelMenu", Application.loadedLevelName);
			Assert.Contains(Player.VisibleTexts(), t => t.Key == "levelInfo/title" && t.Value == "Level 2");
			game.Do("click levelBtna02");
			game.WaitForScene("a02");
		}
	}

	/// <summary>A special level still locked (a06 made one in a copy of the level table) shows its info but
	/// can't be played, also once its map is closed and opened again.</summary>
	[Fact]
	public void LockedSpecialLevelStaysUnplayableWhenItsMapIsOpenedAgain()
	{
		string resources = Engine.ResourcesPath;
		using (TestGame game = new TestGame())
		{
			string copy = game.CopyResources();
			string levels = Path.Combine(copy, "config", "levelManager.txt");
			string[] rows = File.ReadAllLines(levels);
			int a06 = System.Array.FindIndex(rows, r => r.StartsWith("a06\t"));
			string[] cells = rows[a06].Split('\t');
			cells[12] = "Special";
			rows[a06] = string.Join("\t", cells);
			File.WriteAllLines(levels, rows);
			Engine.ResourcesPath = copy;
			try
			{
				game.Start();
				game.WaitForScene("mainMenu");
				game.Do("type Anna", "click createStartButton", "click mmStartButton", "key Escape");
				game.WaitForScene("levelMenu");
				game.Do("click regionCountryside", "click regionCountryside", "wait 1", "click levelBtna06", "click levelPlayButton");
				Assert.Equal("Bonus level 6", Text("levelInfo/title"));
				game.Do("key Escape", "wait 1", "click regionCountryside", "wait 1", "click levelPlayButton", "frames 2");
				Assert.Equal("levelMenu", Application.loadedLevelName);
			}
			finally { Engine.ResourcesPath = resources; }
		}
	}
}
