// The paywall as play/ builds it: its texts, Buy with the loading indicator, the description gallery,
// the two screenshot panels and the exits from its ways in, by typed commands.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

public class PaywallTests
{
	/// <summary>A first player, then the main menu's Unlock now.</summary>
	static TestGame AtPaywall()
	{
		TestGame game = InMenu();
		game.Do("click mmUnlockNowButton");
		game.WaitForScene("paywall");
		return game;
	}

	static string[] Texts() { return Player.VisibleTexts().Select(t => t.Key + ": " + t.Value).ToArray(); }

	static bool Shown(string name) { return Player.FindActive(name).GetComponentsInChildren<Renderer>().Any(r => r.enabled); }

	/// <summary>The dot lit under a panel (dot0..3 or slot0..3).</summary>
	static int Lit(string dot) { return Enumerable.Range(0, 4).Single(i => Player.FindActive(dot + i).GetComponent<SpriteRenderer>().sprite.name == "dotOn"); }

	static float X(string name) { return Player.FindActive(name).transform.position.x; }

	/// <summary>Runs frames until the dot lit under a panel changes; returns the new one.</summary>
	static int NextLit(TestGame game, string dot)
	{
		int was = Lit(dot);
		for (int i = 0; i < 300 && Lit(dot) == was; i++) game.Player.Frames(1);
		return Lit(dot);
	}

	[Fact]
	public void OpensFromTheMainMenuWithItsTexts()
	{
		using (AtPaywall())
		{
			Assert.Contains("paywall/unlockNow/label: Unlock full game", Texts());
			Assert.Contains("paywall/alreadyPaid/label: Already bought? Restore", Texts());
			Assert.Contains("paywall/descriptionGallery/label1: Play every chapter\\nof the story.", Texts());
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void BuyShowsTheLoadingIndicatorUntilTheStoreAnswersNotPurchased()
	{
		using (TestGame game = AtPaywall())
		{
			Assert.False(Shown("LoadingIndicator"));
			game.Do("press unlockNow", "release");
			Assert.True(Shown("LoadingIndicator"));
			game.Do("frames 1");
			Assert.False(Shown("LoadingIndicator"));
			Assert.StartsWith("Purchase finished with status Failed", SparkPromoManager.Instance.Status);
			Assert.False(SaveManager.IsFullVersion);
			game.Do("wait 1");
			Assert.Equal("paywall", Application.loadedLevelName);
		}
	}

	[Fact]
	public void DescriptionGalleryFadesThroughItsLabelsOnItsOwn()
	{
		using (TestGame game = AtPaywall())
		{
			List<string> seen = new List<string>();
			for (int i = 0; i < 16 * 30; i++)
			{
				game.Player.Frames(1);
				string[] labels = Texts().Where(t => t.Contains("descriptionGallery")).ToArray();
				Assert.True(labels.Length <= 1);
				string label = labels.Length == 1 ? labels[0].Split(':')[0].Split('/').Last() : null;
				if (label != null && (seen.Count == 0 || seen.Last() != label)) seen.Add(label);
			}
			Assert.Equal(new[] { "label1", "label2", "label3", "label4", "label1" }, seen);
		}
	}

	[Fact]
	public void ImagePanelsMoveToTheNextAndPreviousImageOnADrag()
	{
		using (TestGame game = AtPaywall())
		{
			game.Do("press picturePanel", "move -200 0", "release", "wait 2");
			Assert.Equal(1, Lit("slot"));
			Assert.Equal(420, X("picture2"), 0);
			game.Do("press picturePanel", "move 200 0", "release", "wait 2");
			Assert.Equal(0, Lit("slot"));
			Assert.Equal(420, X("picture1"), 0);

			game.Do("press screenshotPanel", "move 100 0", "release", "wait 1");
			Assert.Equal(-420 - 300 * Lit("dot"), X("image1"), 0);
			Assert.NotEqual(0, Lit("dot"));
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>A release switches once the drag passed 10 pixels and its last motion did not turn back;
	/// the images go round.</summary>
	[Fact]
	public void PicturePanelSwitchesPastItsDeadZoneUnlessTheDragTurnsBackAndGoesRound()
	{
		using (TestGame game = AtPaywall())
		{
			game.Do("press picturePanel", "move -8 0", "release", "wait 2");
			Assert.Equal(0, Lit("slot"));
			game.Do("press picturePanel", "move -200 0", "move 50 0", "release", "wait 2");
			Assert.Equal(0, Lit("slot"));
			game.Do("press picturePanel", "move 100 0", "release", "wait 2");
			Assert.Equal(3, Lit("slot"));
			Assert.Equal(420, X("picture4"), 0);
			Assert.Equal(120, X("picture3"), 0);
			Assert.Equal(720, X("picture1"), 0);
			Assert.Null(Player.FindActive("picture2"));
		}
	}

	/// <summary>Left alone it shows the next picture; a tap while the next one slides in holds whichever is
	/// nearer the middle.</summary>
	[Fact]
	public void PicturePanelTapMidSlideHoldsTheClosestImage()
	{
		using (TestGame game = AtPaywall())
		{
			Assert.Equal(1, NextLit(game, "slot"));
			game.Do("press picturePanel", "release", "wait 2");
			Assert.Equal(0, Lit("slot"));
			Assert.Equal(420, X("picture1"), 0);

			Assert.Equal(1, NextLit(game, "slot"));
			game.Do("frames 5", "press picturePanel", "release", "wait 2");
			Assert.Equal(1, Lit("slot"));
			Assert.Equal(420, X("picture2"), 0);
		}
	}

	/// <summary>Left alone it goes to the last image and back; after a drag it settles on the image nearest
	/// where the drag left it, then goes on from there.</summary>
	[Fact]
	public void ScreenshotPanelGoesToAndFroAndSettlesOnTheClosestImage()
	{
		using (TestGame game = AtPaywall())
		{
			int[] order = Enumerable.Range(0, 7).Select(i => NextLit(game, "dot")).ToArray();
			Assert.Equal(new[] { 1, 2, 3, 2, 1, 0, 1 }, order);

			game.Do("wait 1", "press screenshotPanel", "move 40 0", "frames 5");
			float left = X("image1");
			game.Do("release", "wait 1");
			int closest = (int)System.Math.Round((-420 - left) / 300);
			Assert.Equal(closest, Lit("dot"));
			Assert.Equal(-420 - 300 * closest, X("image1"), 0);
			Assert.Equal(closest + 1, NextLit(game, "dot"));
		}
	}

	/// <summary>Without a request from the game, exit and Escape go to the main menu, from the main menu's
	/// Unlock now and from b05 on the map (locked while unpaid).</summary>
	[Fact]
	public void ExitGoesToTheMainMenuFromEachWayIn()
	{
		using (TestGame game = AtPaywall())
		{
			game.Do("key Escape");
			game.WaitForScene("mainMenu");

			SaveManager.Instance.ProfileData.GetLevelData("b05").LevelUnlocked = true;
			game.Do("click mmStartButton", "key Escape");
			game.WaitForScene("levelMenu");
			game.Do("click regionSeaside", "click regionSeaside", "click levelBtnb05", "click levelBtnb05");
			game.WaitForScene("paywall");
			Assert.False(SparkPromoManager.Instance.PaywallRequestFromGame);
			int from = Debug.Lines.Count;
			game.Do("click exit");
			game.WaitForScene("mainMenu");
			Assert.DoesNotContain(Debug.Lines.Skip(from), l => l.Contains("more games"));
		}
	}
}
