// Later levels' goals met with what the level itself gives: a CoinFrenzy level (no Van supplies)
// holds the tools for all its clearings, and a ghost level the cash for every ghost.
using Xunit;
using static TestGame;

public class LevelGoalsTests
{
	[Fact]
	public void ACoinFrenzyLevelsOwnToolsPayEveryThicketAndBoulderOfItsGoals()
	{
		using (TestGame game = Playing("c09"))
		{
			game.Do("click bush1", "click bush2", "click bush3", "click bush4", "click bush5", "wait 15");
			game.Do("click rock1", "click rock2", "click rock3", "wait 20");
			Assert.Equal("Clear boulders", Text("goalMenu(Clone)/goal(Clone)[2]/goalText"));
		}
	}

	[Fact]
	public void AGhostLevelsCashFromItsRosesAndStatuePaysAllItsGhosts()
	{
		using (TestGame game = Playing("x09"))
		{
			game.Do("click cashstatue1", "click roseplant1", "click choice1", "click roseplant2", "click choice1", "wait 10");
			game.Do("click roseplant3", "click choice1", "wait 15");
			for (int i = 0; i < 5; i++) game.Do("click ghost(Clone)", "wait 15");
			Assert.Equal("Chase away ghosts", Text("goalMenu(Clone)/goal(Clone)/goalText"));
		}
	}
}
