// The villa as play/ builds it: reached from the level map once the code unlocks it, its upgrades
// selected, bought and shown, the wedding readiness, and the way back, by typed commands.
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestGame;

public class VillaTests
{
	/// <summary>
	/// The current save's profile; every test changes it directly before opening the villa.
	/// </summary>
	static SaveData Profile { get { return SaveManager.Instance.ProfileData; } }

	/// <summary>
	/// FindActive gives null when no active object matches, as the first test relies on.
	/// </summary>
	static bool Shown(string name) { return Player.FindActive(name).renderer.enabled; }

	/// <summary>
	/// Each upgrade has its own button clone. The tests tap it twice to buy: the first tap selects
	/// the upgrade and shows its price, the second buys it or changes its look.
	/// </summary>
	static string Buy(string element) { return "click " + element + "/VillaUpgradeBuyButton(Clone)"; }

	/// <summary>
	/// The asserts count six wedding upgrades, each adding 1/6 to the bar's x scale.
	/// </summary>
	static float Readiness { get { return Player.FindActive("progressBar").transform.localScale.x; } }

	/// <summary>A new player with the villa funds and the upgrades given, unlocked as a level's summary
	/// unlocks it, on the level map.</summary>
	static TestGame OnMap(int money, params string[] upgrades)
	{
		TestGame game = InMenu();
		Profile.VillaMoneyAmount = money;
		foreach (string up in upgrades) Profile.AddUpgrade(up);
		// Called before the map opens so the unlock is already used up. The first test shows it
		// answers true once the funds reach 800 and false on the next call.
		VillaMenu.IsGotoVilla();
		game.Do("click mmStartButton", "key Escape");
		game.WaitForScene("levelMenu");
		return game;
	}

	static TestGame InVilla(int money, params string[] upgrades)
	{
		TestGame game = OnMap(money, upgrades);
		game.Do("click levelVillaButton");
		game.WaitForScene("villaMenu");
		return game;
	}

	[Fact]
	public void VillaButtonShowsOnceTheFundsFirstCoverTheHouseAndOpensTheVilla()
	{
		// 799 is one short of 800, the price of villaUpHouseBase in the balance table.
		using (TestGame game = OnMap(799))
		{
			Assert.Null(Player.FindActive("levelVillaButton"));
			Profile.VillaMoneyAmount = 800;
			Assert.True(VillaMenu.IsGotoVilla());
			Assert.False(VillaMenu.IsGotoVilla());
			// Escape on the map asks for confirmation; yes leads to the main menu, and reopening
			// the map shows the button.
			game.Do("key Escape", "click confirmYes");
			game.WaitForScene("mainMenu");
			game.Do("click mmStartButton");
			game.WaitForScene("levelMenu");
			game.Do("click levelVillaButton");
			game.WaitForScene("villaMenu");
		}
	}

	[Fact]
	public void VillaShowsTheFundsAndEachUpgradeAtItsBoughtLevel()
	{
		// Only the bought level's object is shown and lower levels are hidden. An upgrade not
		// bought, like the garage, shows its base object.
		using (TestGame game = InVilla(900, "villaUpHouseBase2", "villaUpPond1", "villaUpChimney1"))
		{
			Assert.Equal("900", Text("villaSummary/villaPlayerMoney"));
			Assert.True(Shown("villaUpHouseBase2"));
			Assert.False(Shown("villaUpHouseBase1"));
			Assert.False(Shown("villaUpHouseBase"));
			// Some upgrades switch on extra objects: here the waterfall is shown and the fumarole
			// plays.
			Assert.True(Shown("villaUpPond1") && Shown("villaWaterfall"));
			Assert.True(Player.FindActive("villaFumarole").particleSystem.isPlaying);
			Assert.False(Shown("villaUpGarage1"));
			Assert.True(Shown("villaUpGarage"));
		}
	}

	[Fact]
	public void ATapSelectsAnUpgradeAndShowsItsPriceAndAChangeOfLookIsFree()
	{
		using (TestGame game = InVilla(900, "villaUpPond1"))
		{
			game.Do(Buy("villaUpChimney"));
			// Selecting shows the price but spends nothing.
			Assert.Equal("Price: 400", Text("villaGui/villaPrice"));
			Assert.Equal(900, Profile.VillaMoneyAmount);
			game.Do(Buy("villaUpPond"));
			// The pond is already owned, so changing its look costs 0. The second tap moves it to
			// pond2 and hides the waterfall.
			Assert.Equal("Price: 0", Text("villaGui/villaPrice"));
			game.Do(Buy("villaUpPond"));
			Assert.Equal(900, Profile.VillaMoneyAmount);
			Assert.True(Shown("villaUpPond2"));
			Assert.False(Shown("villaWaterfall"));
		}
	}

	[Fact]
	public void BuyingTakesThePriceRaisesTheLevelSavesAndShowsInTheMainMenu()
	{
		using (TestGame game = InVilla(1000))
		{
			// 1000 minus the house base's 800 leaves 200.
			game.Do(Buy("villaUpHouseBase"), Buy("villaUpHouseBase"));
			Assert.Equal("200", Text("villaSummary/villaPlayerMoney"));
			Assert.True(Shown("villaUpHouseBase1"));
			Assert.Equal("villaChange0", ((SpriteRenderer)Player.FindActive("villaUpHouseBase/VillaUpgradeBuyButton(Clone)").renderer).sprite.name);

			// Restart keeps the same data folder, so the bought level and the funds must come back
			// from the save.
			game.Restart();
			game.WaitForScene("mainMenu");
			Assert.Equal(200, Profile.VillaMoneyAmount);
			Assert.True(Shown("villaUpHouseBase1"));
		}
	}

	[Fact]
	public void AnUpgradeThatCostsMoreThanTheFundsShowsTheProblemLookAndIsNotBought()
	{
		using (TestGame game = InVilla(1000))
		{
			// 1000 is below the extension's price, so its button shows the problem look before any
			// tap.
			Assert.Equal("villaProblem0", ((SpriteRenderer)Player.FindActive("villaUpHouseExtension/VillaUpgradeBuyButton(Clone)").renderer).sprite.name);
			game.Do(Buy("villaUpHouseExtension"), Buy("villaUpHouseExtension"));
			Assert.Equal("Not enough villa funds\\nfor this upgrade yet.", Text("villaDialogText"));
			Assert.Equal(1000, Profile.VillaMoneyAmount);
			Assert.False(Profile.HasUpgrade("villaUpHouseExtension"));
			Assert.False(Shown("villaUpHouseExtension1"));
		}
	}

	[Fact]
	public void WeddingReadinessRisesWithItsUpgradesAndWhenFullGivesTheTrophyAndTheDecor()
	{
		using (TestGame game = InVilla(5000, "villaUpRockeryA1", "villaUpRockeryB1", "villaUpPond1", "villaUpFlags1"))
		{
			// Four of the six wedding upgrades give 4/6. The chimney adds nothing, the small sign
			// raises the bar to 5/6 and shows a worker, and the balcony fills it.
			Assert.Equal(4f / 6, Readiness, 3);
			game.Do(Buy("villaUpChimney"), Buy("villaUpChimney"));
			Assert.Equal(4f / 6, Readiness, 3);
			game.Do(Buy("villaUpSmallSign"), Buy("villaUpSmallSign"));
			Assert.Equal(5f / 6, Readiness, 3);
			Assert.True(Shown("villaWorkers/worker"));

			game.Do(Buy("villaUpBalcony"), Buy("villaUpBalcony"));
			Assert.Equal(1f, Readiness, 3);
			Assert.Equal(3, Profile.GetTrophyLevel("trophyRealWedding"));
			Assert.Equal(3, Profile.GetTrophyLevel("trophyRealMarried"));
			Assert.True(Shown("villaWeddingStuff/decor"));
			Assert.False(Shown("villaWorkers/worker"));
			Assert.Equal("The villa is ready\\nfor the wedding!", Text("villaDialogText"));
		}
	}

	[Fact]
	public void ReadinessCountsAWeddingLookChangedAwayAndBackOnce()
	{
		using (TestGame game = InVilla(5000, "villaUpRockeryA1", "villaUpRockeryB1", "villaUpPond1", "villaUpFlags1", "villaUpSmallSign1"))
		{
			// Six taps change the flags' look away and back, ending at level 1 again. It is still
			// counted once, so the bar stays at 5/6 and no trophy is given.
			game.Do(Buy("villaUpFlags"), Buy("villaUpFlags"), Buy("villaUpFlags"), Buy("villaUpFlags"), Buy("villaUpFlags"), Buy("villaUpFlags"));
			Assert.True(Profile.HasUpgrade("villaUpFlags1"));
			Assert.Equal(5f / 6, Readiness, 3);
			Assert.Equal(0, Profile.GetTrophyLevel("trophyRealWedding"));
		}
	}

	[Fact]
	public void BackAndEscapeReturnToTheMap()
	{
		// The back button and Escape both lead to the map, and the villa button is still there
		// after returning.
		using (TestGame game = InVilla(800))
		{
			game.Do("click villaBackButton");
			game.WaitForScene("levelMenu");
			game.Do("click levelVillaButton");
			game.WaitForScene("villaMenu");
			game.Do("key Escape");
			game.WaitForScene("levelMenu");
		}
	}
}
