// Later levels' goals met with what the level itself gives: a CoinFrenzy level (no Van supplies)
// holds the tools for all its clearings, and a ghost level the cash for every ghost; tulips grown
// count for the grow goal, and watered from the level's water stock for the water goal.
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

	[Fact]
	public void TulipsCountForTheGrowGoalAndOnceFullyWateredFromTheStockForTheWaterGoal()
	{
		using (TestGame game = Playing("b08"))
		{
			game.Do("click tulipplant1", "click choice1", "wait 15");
			Assert.Equal("Grow 1 of 3 tulips", Text("goalMenu(Clone)/goal(Clone)/goalText"));

			// Each watering takes the water it shows from the stock (6); the plant needs two deliveries.
			game.Do("click tulipplant1", "wait 10");
			Assert.Equal("Water 0 of 2 tulips", Text("goalMenu(Clone)/goal(Clone)[2]/goalText"));
			Assert.Equal("tulipplant_1", Player.FindActive("tulipplant1").GetComponent<UnityEngine.SpriteRenderer>().sprite.name);
			game.Do("click tulipplant1", "wait 10");
			Assert.Equal("Water 1 of 2 tulips", Text("goalMenu(Clone)/goal(Clone)[2]/goalText"));
			Assert.Equal("tulipplant_5", Player.FindActive("tulipplant1").GetComponent<UnityEngine.SpriteRenderer>().sprite.name);
			Assert.Equal(2, ResourceManager.Instance.GetSpecialResource(SpecialResourceType.Water));

			game.Do("click tulipplant2", "click choice1", "wait 15", "click tulipplant2", "wait 10", "click tulipplant2");
			Assert.Equal("Not enough resources", Text("ingameSubtitlesText"));
			Assert.Equal("2", Text("ingameSubtitles(Clone)/resource(Clone)[6]/amount"));
		}
	}

	/// <summary>On a desktop screen the goals heading keeps no count: setting the counters keeps their values
	/// and leaves the heading as it is.</summary>
	[Fact]
	public void DesktopGoalCountersKeepTheirValuesAndLeaveTheHeading()
	{
		using (TestGame game = Playing("a01"))
		{
			GoalMenu menu = IngameMenu.Instance.GoalMenu;
			string title = menu.GoalTitle;
			menu.GoalCount = 3;
			menu.AccomplishedGoalsCount = 1;
			Assert.Equal(new[] { 3, 1 }, new[] { menu.GoalCount, menu.AccomplishedGoalsCount });
			Assert.Equal(title, menu.GoalTitle);
		}
	}
}
