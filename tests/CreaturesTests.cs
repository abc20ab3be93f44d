// Level play's creatures and special modes as play/ builds them: ghosts let out by their homes
// and banished by workers, burglars (who count as vandals too) coming in and caught, the
// CoinFrenzy and ThiefMode levels to their summary, and coins and buoys counted for their
// trophies at the level's end.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Each test starts a level with Playing, drives it with typed commands (clicks, waits in seconds,
/// frames) and checks the scene, GameWorld and the profile's trophy counters; some tests first
/// preset a counter just below a tier so that one event crosses it.
/// </summary>
public class CreaturesTests
{
	/// <summary>
	/// Matches the exact name, so spawned copies are counted under their "(Clone)" name and objects
	/// named otherwise are not.
	/// </summary>
	static int Count(string name) { return UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name); }

	/// <summary>Runs a second at a time until the condition holds, for at most the given seconds.</summary>
	static void WaitUntil(TestGame game, Func<bool> done, int seconds)
	{
		// The condition is checked before each one-second wait, so no time passes when it already
		// holds; the final assert fails the test once the seconds run out, for example after 30
		// waits for the ghost counter.
		for (int i = 0; i < seconds && !done(); i++) game.Do("wait 1");
		Assert.True(done());
	}

	/// <summary>
	/// A getter, so each use reads whichever profile SaveManager holds at that moment.
	/// </summary>
	static SaveData Profile { get { return SaveManager.Instance.ProfileData; } }

	[Fact]
	public void GhostsComeUpToTheLimitScareTheLevelAndAWorkerSentToOneBanishesIt()
	{
		using (TestGame game = Playing("x01"))
		{
			Assert.False(GameWorld.Instance.IsScaredMode);
			// After thirty seconds the count must sit at the limit, which also checks that no
			// fourth ghost comes.
			game.Do("wait 30");
			// Two homes of two ghosts each; the level holds three at most.
			Assert.Equal(3, Count("ghost(Clone)"));
			Assert.True(GameWorld.Instance.IsScaredMode);

			// The tenth ghost banished makes the second tier.
			Profile.TrophyCEGhostsCount = 9;
			// The first click goes to cashstatue1 and the second to the first ghost clone found;
			// the counter preset to 9 becomes 10 when that ghost is banished.
			game.Do("click cashstatue1", "click ghost(Clone)");
			WaitUntil(game, () => Profile.TrophyCEGhostsCount == 10, 30);
			Assert.Equal(2, Profile.GetTrophyLevel("trophyCEGhost"));
			game.Do("frames 5");
			// The goal text counts this level's own goal, one of two, apart from the profile's
			// total of 10; five frames let it update.
			Assert.Equal("Chase away 1 of 2 ghosts", Player.VisibleTexts().First(t => t.Key == "goalMenu(Clone)/goal(Clone)/goalText").Value);
		}
	}

	[Fact]
	public void BurglarsComeUpToTheVandalLimitAndACaughtOneMakesRoomForTheNext()
	{
		using (TestGame game = Playing("c04"))
		{
			// The coins go first: a burglar walking over one would leave the tap to the coin.
			game.Do("click coin1", "click coin2", "click coin3", "wait 25");
			// Two after 25 seconds and still two after 15 more: the count holds at the limit
			// rather than growing.
			Assert.Equal(2, Count("burglar(Clone)"));
			game.Do("wait 15");
			Assert.Equal(2, Count("burglar(Clone)"));

			// The caught burglar must be gone within 40 seconds, then a new one must come within
			// 12, refilling the freed place.
			game.Do("click burglar(Clone)");
			WaitUntil(game, () => Count("burglar(Clone)") == 1, 40);
			WaitUntil(game, () => Count("burglar(Clone)") == 2, 12);
		}
	}

	[Fact]
	public void CoinFrenzyShowsTheFinishButtonAtTheStartAndEndsInTheSummaryWhenTheTimeRunsOut()
	{
		using (TestGame game = Playing("c09"))
		{
			Assert.True(GameWorld.Instance.CoinFrenzy);
			Assert.NotNull(Player.FindActive("finishButton"));
			// The frenzy must end between 100 and 123 seconds of play: not finished after 100,
			// finished after 23 more.
			game.Do("wait 100");
			Assert.False(GameWorld.Instance.IsLevelFinished);
			game.Do("wait 20", "wait 3");
			Assert.True(GameWorld.Instance.IsLevelFinished);
			Assert.Equal("Success", Text("summarySuccessText"));
			Assert.Equal("Gold time!", Text("summaryTypeText"));
			// A gold time counts as the first tier of trophyRealSaveFriends.
			Assert.Equal(1, Profile.GetTrophyLevel("trophyRealSaveFriends"));
		}
	}

	[Fact]
	public void ThiefInAGuardsSightIsCaughtAndSentBackAndTheLevelEndsWhenItsGoalsAreMet()
	{
		using (TestGame game = Playing("x03"))
		{
			Worker thief = GameWorld.Instance.ThiefModeWorker;
			// field2_1 is out of a guard's sight: the thief reaches it within 6 seconds and the
			// caught counter stays 0.
			game.Do("click field2_1", "wait 6");
			Assert.Equal("field2_1", thief.ParentField.name);
			Assert.Equal(0, GameWorld.Instance.ThiefModeTrophyCaughtCounter);

			// field3_4 lies in a guard's sight: the thief is caught, the counter goes to 1, and it
			// is returned to its home field.
			game.Do("click field3_4", "wait 6");
			Assert.Equal(1, GameWorld.Instance.ThiefModeTrophyCaughtCounter);
			Assert.Equal(thief.HomeField, thief.ParentField);

			// Clearing both rocks and clicking Finish meets the level's goals, so the summary
			// shows success and x03 is saved as completed.
			game.Do("click rock1", "click rock2", "wait 20", "click finishButton", "wait 3");
			Assert.Equal("Success", Text("summarySuccessText"));
			Assert.True(Profile.GetLevelData("x03").LevelCompleted);
		}
	}

	[Fact]
	public void CoinsAndBuoysAllCollectedCountForTheirTrophiesAtTheLevelsEndAndEachIsShown()
	{
		using (TestGame game = Playing("b05"))
		{
			// Every coin and buoy is clicked first; the pier and rock clicks then work through the
			// level's goals.
			game.Do("click coin1", "click coin2", "click buoy1", "click buoy2", "click buoy3");
			game.Do("click pier1", "wait 10", "click rock1", "click rock2", "wait 20", "click pier1", "wait 10");
			// Nothing is counted before the level ends, so the coin trophy is still at tier 0
			// here.
			Assert.Equal(0, Profile.GetTrophyLevel("trophyRealCoins"));
			game.Do("click finishButton", "frames 1");
			System.Collections.Generic.HashSet<string> shown = new System.Collections.Generic.HashSet<string>();
			// The trophies appear one after another in trophyText, so it is sampled for 300
			// frames; Superset passes when both names were seen, whatever else was shown.
			for (int i = 0; i < 300; i++) { shown.Add(Text("trophyText")); game.Do("frames 1"); }
			Assert.Superset(new System.Collections.Generic.HashSet<string> { "Coin Collector", "Buoy Collector" }, shown);
			Assert.Equal(1, Profile.GetTrophyLevel("trophyRealCoins"));
			Assert.Equal(1, Profile.GetTrophyLevel("trophyRealBuoys"));
		}
	}

	[Fact]
	public void ALevelCountsForTheCoinOrBuoyTrophyOnlyWhenAllAreCollectedAndTiersComeAtTheirCounts()
	{
		using (TestGame game = Playing("c09"))
		{
			// Worked numbers: by the test's name the level's coins were not all taken, so the coin
			// count stays 20 and no tier is reached; the buoys were all taken, so 5 becomes 6,
			// which reaches tier 2.
			Profile.TrophyCoinsOnLevelsCollected = 20;
			Profile.TrophyCoinsBuoysOnLevelsCollected = 5;
			game.Do("click coin1", "click coin2", "click coin3", "click buoy1", "click buoy2", "wait 121");
			Assert.Equal(20, Profile.TrophyCoinsOnLevelsCollected);
			Assert.Equal(0, Profile.GetTrophyLevel("trophyRealCoins"));
			Assert.Equal(6, Profile.TrophyCoinsBuoysOnLevelsCollected);
			Assert.Equal(2, Profile.GetTrophyLevel("trophyRealBuoys"));
		}
	}

	[Fact]
	public void ScareModeFollowsTheFirstAndLastGhostAndTheLimitsOfThreeRestartOneBelow()
	{
		using (TestGame game = Playing("a03"))
		{
			GameWorld world = GameWorld.Instance;
			int ghostRestarts = 0, burglarRestarts = 0;
			object owner = new object();
			// Each restart event raises its own counter; both bindings are made under one fresh
			// owner object.
			EventManager.Instance.Bind(GameEvent.GhostCanRestartSpawn, owner, o => ghostRestarts++);
			EventManager.Instance.Bind(GameEvent.BurglarCanRestartSpawn, owner, o => burglarRestarts++);

			// The first ghost turns scared mode on; the third reaches the limit.
			world.OnGhostSpawn();
			Assert.True(world.IsScaredMode);
			world.OnGhostSpawn();
			world.OnGhostSpawn();
			Assert.True(world.IsGhostLimitReached());
			// Going from three to two, one below the limit, raises one restart; the kills after
			// that raise none, and scared mode stays on until the last ghost is gone.
			world.OnGhostKilled();
			Assert.Equal(1, ghostRestarts);
			world.OnGhostKilled();
			Assert.True(world.IsScaredMode);
			world.OnGhostKilled();
			Assert.False(world.IsScaredMode);
			Assert.Equal(1, ghostRestarts);

			// Burglars follow the same rule: three reach the limit and the first kill frees it
			// with one restart.
			for (int i = 0; i < 3; i++) world.OnBurglarSpawn();
			Assert.True(world.IsBurglarLimitReached());
			world.OnBurglarKilled();
			Assert.False(world.IsBurglarLimitReached());
			Assert.Equal(1, burglarRestarts);
		}
	}
}
