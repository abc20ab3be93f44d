// The store, promotion, sign-in and device jobs: the SDK start, the paywall's purchase and restore,
// the promo pages, sign-in with its retry queue, and the device's kind and version.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using SparkPromo.Bridge.Purchasing;
using UnityEngine;
using Xunit;

public class StorePromoTests
{
	const string Product = "villagame.fullversion";

	/// <summary>From the main menu to the paywall, as its unlock button does.</summary>
	static TestGame AtPaywall()
	{
		TestGame game = new TestGame().Start();
		game.WaitForScene("mainMenu");
		LoadingMenu.LoadLevel("paywall", string.Empty);
		game.WaitForScene("paywall");
		game.Player.Command("frames 1");
		return game;
	}

	static string StoreCache(TestGame game)
	{
		return File.ReadAllText(Path.Combine(game.DataPath, "Saves/DATA/str_cache_wp8.xml"));
	}

	static bool Logged(string text, int from = 0)
	{
		return Debug.Lines.Skip(from).Any(l => l.Contains(text));
	}

	[Fact]
	public void SdkStartsWithTheClientAndProductIdsOfGameconfig()
	{
		int from = Debug.Lines.Count;
		using (new TestGame().Start())
		{
			Assert.True(SparkPromoManager.Instance.InitSuccessfull);
			Assert.Equal(Product, SparkPromoManager.Instance.ProductID);
			Assert.True(Logged("started for game villagame-android", from));
			Assert.False(SparkPromoManager.Instance.IsFullgamePurchased);
		}
	}

	[Fact]
	public void UnlockNowEndsNotPurchasedAndLeavesTheCache()
	{
		using (TestGame game = AtPaywall())
		{
			string cache = StoreCache(game);
			game.Player.Command("click unlockNow");
			Assert.StartsWith("Purchase finished with status Failed", SparkPromoManager.Instance.Status);
			Assert.False(SparkPromoManager.Instance.IsFullgamePurchased);
			Assert.False(SaveManager.IsFullVersion);
			Assert.Equal(cache, StoreCache(game));
			Assert.Equal("paywall", Application.loadedLevelName);
			Assert.False(SparkPromoManager.Instance.HasRequest);
			Assert.Empty(Engine.Exceptions);
		}
	}

	[Fact]
	public void AlreadyPaidFindsNothingToRestore()
	{
		using (TestGame game = AtPaywall())
		{
			game.Player.Command("click alreadyPaid");
			Assert.StartsWith("Purchase record not found.", SparkPromoManager.Instance.Status);
			Assert.False(SaveManager.IsFullVersion);
			Assert.Equal("paywall", Application.loadedLevelName);
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>Both paid answers unlock, save the cache, go to the main menu, and stay after a restart.</summary>
	[Theory]
	[InlineData(PurchaseRequestState.Purchased)]
	[InlineData(PurchaseRequestState.AlreadyOwned)]
	public void PaidAnswerUnlocksAndIsKeptAfterARestart(PurchaseRequestState state)
	{
		try
		{
			using (TestGame game = AtPaywall())
			{
				StoreStandIn.AnswerPaidForTests(Product, state);
				game.Player.Command("click unlockNow");
				Assert.True(SparkPromoManager.Instance.IsFullgamePurchased);
				game.WaitForScene("mainMenu");
				StoreStandIn.AnswerPaidForTests(null, PurchaseRequestState.Failed);
				game.Restart();
				Assert.True(SaveManager.IsFullVersion);
				Assert.True(SparkPromoManager.Instance.IsFullgamePurchased);
			}
		}
		finally { StoreStandIn.AnswerPaidForTests(null, PurchaseRequestState.Failed); }
	}

	/// <summary>A cancelled purchase or a paid answer for another product unlocks nothing; once owned, even a failed purchase
	/// goes back to the main menu; a restore that finds the product unlocks without leaving.</summary>
	[Fact]
	public void PurchaseResultRules()
	{
		try
		{
			using (TestGame game = AtPaywall())
			{
				StoreStandIn.AnswerPaidForTests(Product, PurchaseRequestState.Cancelled);
				game.Player.Command("click unlockNow");
				Assert.False(SparkPromoManager.Instance.IsFullgamePurchased);
				StoreStandIn.AnswerPaidForTests("another.product", PurchaseRequestState.Purchased);
				game.Player.Command("click unlockNow");
				Assert.False(SparkPromoManager.Instance.IsFullgamePurchased);

				StoreStandIn.AnswerPaidForTests(Product, PurchaseRequestState.Purchased);
				game.Player.Command("click alreadyPaid");
				Assert.True(SaveManager.IsFullVersion);
				game.Player.Command("wait 1");
				Assert.Equal("paywall", Application.loadedLevelName);

				StoreStandIn.AnswerPaidForTests(null, PurchaseRequestState.Failed);
				game.Player.Command("click unlockNow");
				Assert.StartsWith("Purchase finished with status Failed", SparkPromoManager.Instance.Status);
				game.WaitForScene("mainMenu");
			}
		}
		finally { StoreStandIn.AnswerPaidForTests(null, PurchaseRequestState.Failed); }
	}

	/// <summary>Exit after the game sent the player here shows more games, which closes and goes on to
	/// the main menu; the newsletter and rating close at once; a level's rate prompt shows once a run.</summary>
	[Fact]
	public void PromoPagesRunToTheirClose()
	{
		using (TestGame game = AtPaywall())
		{
			SparkPromoManager promo = SparkPromoManager.Instance;
			promo.PaywallRequestFromGame = true;
			int from = Debug.Lines.Count;
			game.Player.Command("click exit");
			Assert.True(Logged("opens the more games page", from));
			Assert.True(Logged("more games page has nothing to show and closes", from));
			Assert.False(promo.IsActiveUI);
			Assert.False(promo.FirstTimePaywall);
			game.WaitForScene("mainMenu");

			from = Debug.Lines.Count;
			promo.SendNewsletter();
			promo.RateApp();
			promo.DisplayRatePrompt("a04");
			promo.DisplayRatePrompt("a04");
			Assert.True(Logged("newsletter opens: nothing to show, closed", from));
			Assert.True(Logged("rating page opens", from));
			Assert.Equal(1, Debug.Lines.Skip(from).Count(l => l.Contains("rate prompt")));
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>The client's renderer draws a region of an image at the region's size, and destroys
	/// the texture of an image it frees.</summary>
	[Fact]
	public void PromoRendererDrawsARegionAtItsSizeAndDestroysFreedImages()
	{
		using (TestGame game = new TestGame().Start())
		{
			var renderer = (SparkPromo.Bridge.API.Internal.IUnityRenderer)typeof(SparkPromoClient).GetField("s_Internals", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			IntPtr image = renderer.CreateImage(256, 128, 0, IntPtr.Zero, 0);
			renderer.DrawImage(image, default(SparkPromo.Bridge.API.Internal.Matrix4), new SparkPromo.Bridge.API.Internal.Rect { X = 64, W = 32, H = 16 }, default(SparkPromo.Bridge.API.Internal.Color));
			Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(32, 0, 0), new Vector3(32, 16, 0), new Vector3(0, 16, 0) }, GL.vertices);

			Texture2D texture = (Texture2D)System.Runtime.InteropServices.GCHandle.FromIntPtr(image).Target;
			renderer.DestroyImage(image);
			game.Player.Command("frames 1");
			Assert.True(texture == null);
		}
	}

	[Fact]
	public void ExitWithoutAGameRequestGoesToTheMainMenu()
	{
		using (TestGame game = AtPaywall())
		{
			int from = Debug.Lines.Count;
			game.Player.Command("click exit");
			game.WaitForScene("mainMenu");
			Assert.False(Logged("opens the more games page", from));
		}
	}

	static Queue<string> Retries(SocialManager social)
	{
		return (Queue<string>)typeof(SocialManager).GetField("m_AchievementsToUnlock", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(social);
	}

	/// <summary>Sign-in fails and frees the manager; a failed report waits for the next synchronisation,
	/// is retried there once and waits again; the achievements UI only tries to sign in.</summary>
	[Fact]
	public void SignInFailsAndAFailedReportIsQueuedForRetry()
	{
		using (TestGame game = new TestGame().Start())
		{
			int from = Debug.Lines.Count;
			SocialManager social = SocialManager.Instance;
			game.Player.Command("frames 1");
			Assert.True(social.IsGoogle);
			Assert.True(Logged("Authentication failed", from));
			Assert.False(social.IsProcessingInternalRequest);

			social.ReportAchievement("trophyRealBuoys", 100.0);
			Assert.Equal(new[] { "trophyRealBuoys" }, Retries(social));
			social.TrySynchronizeAchievements();
			Assert.Equal(new[] { "trophyRealBuoys" }, Retries(social));

			from = Debug.Lines.Count;
			social.ShowAchievementUI();
			Assert.True(Logged("Authentication failed", from));
			Assert.False(Logged("nothing to show", from));
			Assert.Empty(Engine.Exceptions);
		}
	}

	/// <summary>The screen's size in inches decides: 6.5 inches across or more is a tablet. The version
	/// comes from the activity (GAME_VERSION here).</summary>
	[Fact]
	public void DeviceAnswersTabletOrPhoneAndItsVersion()
	{
		int w = Screen.width, h = Screen.height;
		float dpi = Screen.dpi;
		try
		{
			using (new TestGame().Start())
			{
				MobileUtils.CheckMobileDevice();
				Assert.True(MobileUtils.IsTablet);
				Screen.width = 1920; Screen.height = 1080; Screen.dpi = 440;
				MobileUtils.CheckMobileDevice();
				Assert.False(MobileUtils.IsTablet);
				Assert.True(MobileUtils.UseMobileGoals);

				Assert.Equal("1.0", MobileUtils.BundleVersion);
				Environment.SetEnvironmentVariable("GAME_VERSION", "2.3.1");
				Assert.Equal("2.3.1", MobileUtils.BundleVersion);
			}
		}
		finally
		{
			Screen.width = w; Screen.height = h; Screen.dpi = dpi;
			Environment.SetEnvironmentVariable("GAME_VERSION", null);
			MobileUtils.CheckMobileDevice();
		}
	}
}
