// The demolition and diver stands as play/ lays them out from their goals (d09: a demolition stand
// and a big boulder that takes TNT; e08: a diver stand and a sunken wreck that takes oxygen): once
// built they yield TNT or oxygen over time, an object is done only with enough in stock and within
// what the stand's level lets one action take.
using System;
using Xunit;
using static TestGame;

public class StandsTests
{
	static int Stock(SpecialResourceType type) { return ResourceManager.Instance.GetSpecialResource(type); }

	/// <summary>Runs a second at a time until the condition holds, for at most the given seconds.</summary>
	static void WaitUntil(TestGame game, Func<bool> done, int seconds)
	{
		for (int i = 0; i < seconds && !done(); i++) game.Do("wait 1");
		Assert.True(done());
	}

	[Fact]
	public void TheDemolitionStandOnceBuiltYieldsTntOverTime()
	{
		using (TestGame game = Playing("d09"))
		{
			game.Do("wait 12");
			Assert.Equal(0, Stock(SpecialResourceType.Tnt));

			game.Do("click demostand1");
			WaitUntil(game, () => GameWorld.Instance.Demostand.GetLevel() == 1, 20);
			int before = Stock(SpecialResourceType.Tnt);
			game.Do("wait 20");
			Assert.Equal(before + 2, Stock(SpecialResourceType.Tnt));
		}
	}

	[Fact]
	public void ABoulderNeedingTntIsRefusedWithTheAmountMissingUntilTheStandHasYieldedIt()
	{
		using (TestGame game = Playing("d09"))
		{
			// An unbuilt stand lets no action take any TNT.
			game.Do("click bigrock1");
			Assert.Equal("Cannot carry more dynamite", Text("ingameSubtitlesText"));

			game.Do("click demostand1");
			WaitUntil(game, () => GameWorld.Instance.Demostand.GetLevel() == 1, 20);
			Assert.Equal(0, Stock(SpecialResourceType.Tnt));
			game.Do("click bigrock1");
			Assert.Equal("Not enough resources", Text("ingameSubtitlesText"));
			Assert.Equal("1", Text("ingameSubtitles(Clone)/resource(Clone)[7]/amount"));

			WaitUntil(game, () => Stock(SpecialResourceType.Tnt) == 1, 12);
			game.Do("click bigrock1");
			Assert.Equal(0, Stock(SpecialResourceType.Tnt));
			WaitUntil(game, () => !Player.FindActive("bigrock1").GetComponent<ObjectBase>().isDead(), 20);
		}
	}

	[Fact]
	public void AWreckNeedingMoreOxygenThanTheDiverStandsLevelAllowsShowsTheMaximumInItsTooltip()
	{
		using (TestGame game = Playing("e08"))
		{
			game.Do("click diverstand1");
			WaitUntil(game, () => Stock(SpecialResourceType.Oxygen) >= 2, 40);
			game.Do("hover wreck1");
			Assert.Equal("Cannot carry more oxygen", Text("costTooltip(Clone)/problem"));

			// The second level lets an action take two.
			game.Do("hover", "click diverstand1");
			WaitUntil(game, () => GameWorld.Instance.DiverStand.GetLevel() == 2, 20);
			game.Do("hover wreck1");
			Assert.Null(Text("costTooltip(Clone)/problem"));
		}
	}
}
