// Starts the game for a test the way play/ does: a fresh engine, a data folder, the scenes
// registered, and a Player to type commands into. Restart() quits and starts again on the same
// data, as a person closing and reopening the app.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using SparkPromo.Bridge.Purchasing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestGame : IDisposable
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	public StringWriter Output;
	public Player Player;

	/// <summary>The tests read the English texts: the device is set to English, whatever this machine's locale.</summary>
	static TestGame()
	{
		Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8");
	}

	public TestGame()
	{
		Directory.CreateDirectory(DataPath);
		Fresh();
	}

	void Fresh()
	{
		Engine.Reset();
		ResetSingletons();
		Engine.DataPath = DataPath;
		Scenes.RegisterAll();
		Output = new StringWriter();
		Player = new Player(Output);
	}

	/// <summary>Forgets the singletons of the last run (the statics of a process that ended).</summary>
	static void ResetSingletons()
	{
		foreach (Type t in typeof(SaveManager).Assembly.GetTypes())
		{
			Type b = t.BaseType;
			if (b == null || !b.IsGenericType || b.GetGenericTypeDefinition() != typeof(Singleton<>)) continue;
			foreach (FieldInfo f in b.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				f.SetValue(null, f.FieldType == typeof(bool) ? (object)false : null);
		}
	}

	/// <summary>Starts the program from its first scene (or the one named, as play/'s second argument), as play/ does.</summary>
	public TestGame Start(string scene = Program.FirstScene) { Player.Start(scene); return this; }

	/// <summary>Copies the game's Resources into the data folder, for a test that changes a table there
	/// before it points Engine.ResourcesPath at the copy; returns the copy's folder.</summary>
	public string CopyResources()
	{
		string copy = Path.Combine(DataPath, "Resources");
		foreach (string f in Directory.GetFiles(Engine.ResourcesPath, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(copy, Path.GetRelativePath(Engine.ResourcesPath, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		return copy;
	}

	/// <summary>Starts the game, waits for the main menu and creates a first player there.</summary>
	public static TestGame InMenu(string player = "Anna")
	{
		TestGame game = new TestGame().Start();
		game.WaitForScene("mainMenu");
		game.Do("type " + player, "click createStartButton");
		return game;
	}

	/// <summary>A new player starts the level from its map: a story level unlocked for the test (b05,
	/// for the full game only, bought first at the main menu's paywall), a CE level
	/// from the Extras map once e10 is completed (x01 after the CE intro).</summary>
	public static TestGame Playing(string level)
	{
		TestGame game = InMenu();
		SaveManager.Instance.ProfileData.GetLevelData(level).LevelUnlocked = true;
		if (level[0] == 'x')
		{
			SaveManager.Instance.ProfileData.GetLevelData("e10").LevelCompleted = true;
			game.Do("click mmExtrasButton");
			game.WaitForScene("CElevelMenu");
			game.Do("click levelBtn" + level, "click levelBtn" + level, "frames 1");
			if (level == "x01") game.Do("click cutsceneSkip");
		}
		else
		{
			string region = new[] { "Countryside", "Seaside", "Greece", "Hamburg", "Wales" }[level[0] - 'a'];
			SaveManager.Instance.ProfileData.UnlockRegion(region);
			if (level == "b05")
			{
				game.Do("click mmUnlockNowButton");
				game.WaitForScene("paywall");
				try
				{
					StoreStandIn.AnswerPaidForTests(SparkPromoManager.Instance.ProductID, PurchaseRequestState.Purchased);
					game.Do("click unlockNow");
				}
				finally { StoreStandIn.AnswerPaidForTests(null, PurchaseRequestState.Failed); }
				game.WaitForScene("mainMenu");
			}
			game.Do("click mmStartButton", "key Escape");
			game.WaitForScene("levelMenu");
			game.Do("click region" + region, "click region" + region, "click levelBtn" + level, "click levelBtn" + level);
		}
		game.WaitForScene(level);
		game.Do("click Van", "wait 1", "click Van");
		Assert.True(GameWorld.Instance.IsLevelStarted);
		return game;
	}

	/// <summary>Types the commands one after another, as play/ reads them.</summary>
	public void Do(params string[] commands) { foreach (string c in commands) Player.Command(c); }

	/// <summary>The visible text at the path ending with the given object path, or null.</summary>
	public static string Text(string path)
	{
		foreach (System.Collections.Generic.KeyValuePair<string, string> t in Player.VisibleTexts()) if (t.Key.EndsWith(path)) return t.Value;
		return null;
	}

	/// <summary>Quits and starts again on the same data folder.</summary>
	public TestGame Restart(string scene = Program.FirstScene)
	{
		if (!Player.Quit) Player.Command("quit");
		Fresh();
		return Start(scene);
	}

	/// <summary>Runs frames until the scene is loaded (at most the given seconds of game time), then
	/// lets it settle as a person would look before tapping.</summary>
	public void WaitForScene(string scene, float seconds = 10)
	{
		for (int i = 0; i < seconds / Time.FrameStep && Application.loadedLevelName != scene; i++) Player.Frames(1);
		Assert.Equal(scene, Application.loadedLevelName);
		Player.Frames(Player.SettleFrames);
	}

	public void Dispose()
	{
		if (!Player.Quit) Player.Command("quit");
		Engine.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
