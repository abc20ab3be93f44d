// Defects found by playing the game through from play/ as a new user: goals counted for the right
// objects (not a stand for its resource), and kept when a level left on quit is resumed.
using System.IO;
using System.Threading;
using Xunit;
using static TestGame;

public class PlayThroughTests
{
	[Fact]
	public void ResumedLevelCountsTheObjectsClearedBeforeQuitting()
	{
		using (TestGame game = Playing("a01"))
		{
			game.Do("click wood1", "click wood2", "wait 12", "quit");
			Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(game.DataPath, "States", "Anna.state")), 5000));
			game.Restart();
			game.WaitForScene("mainMenu");
			game.Do("click mmStartButton", "click confirmYes");
			game.WaitForScene("a01");
			Assert.Equal("Clear 2 of 3 log piles", Text("goalMenu(Clone)/goal(Clone)/goalText"));
		}
	}

	[Fact]
	public void BuildingTheWoodStandDoesNotCountForTheLogPileGoal()
	{
		using (TestGame game = Playing("a06"))
		{
			game.Do("click woodstand1", "wait 15");
			Assert.Equal(1, Player.FindActive("woodstand1").GetComponent<Stand>().GetLevel());
			Assert.Equal("Clear 0 of 4 log piles", Text("goalMenu(Clone)/goal(Clone)/goalText"));
		}
	}
}
