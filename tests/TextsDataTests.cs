/*
 * Checks the game's data tables against the code and against fixed values. Each test starts a
 * TestGame so the managers load their tables, then asks LangManager, LevelManager and
 * BalanceManager for texts, levels, credits and trophies. Two tests scan the source files for
 * string literals: keys passed to text lookups, and names that look like trophies. A key used in
 * code but absent from the tables makes them fail. The last two tests change something before
 * starting: one sets another locale, the other points Engine.ResourcesPath at an edited copy. Each
 * puts back what it changed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class TextsDataTests
{
	/// <summary>
	/// Walks up from the test binary's folder until it finds one that holds Game.sln, and returns
	/// that folder's src subfolder.
	/// </summary>
	static string SrcFolder()
	{
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "Game.sln"))) dir = dir.Parent;
		return Path.Combine(dir.FullName, "src");
	}

	[Fact]
	public void EveryTextTheCodeAsksForComesBackInEnglish()
	{
		using (TestGame game = new TestGame().Start())
		{
			LangManager lang = LangManager.Instance;
			List<string> missing = new List<string>();
			foreach (string file in Directory.GetFiles(SrcFolder(), "*.cs"))
			{
				string code = File.ReadAllText(file);
				// Group 1 is the method name and group 2 the key. Only a lone literal key matches,
				// so calls with a variable or more arguments, such as GetGoalText("clear", "wood",
				// 1, 3), are not checked here.
				foreach (Match m in Regex.Matches(code, "(GetText|GetTextWithNewLines|GetTextOrNull|GetCredits|GetGoalText)\\(\\s*\"([^\"]+)\"\\s*\\)"))
				{
					string text = lang.GetTextOrNull(m.Groups[2].Value);
					// A text that is not asked for with new lines must not hold a literal "\n".
					if (text == null || m.Groups[1].Value == "GetText" && text.Contains("\\n")) missing.Add(m.Groups[2].Value);
				}
			}
			// The composed keys: the settings labels, each level's number, title, goals and cutscene,
			// object names, problems.
			List<string> keys = new List<string> { "settingsTitle", "settingsClose", "settingsResolution", "settingsMusic", "settingsSound",
				"settingsVoice", "settingsTutorials", "settingsProgressBars", "CutIntro_1", "CutCEIntro_1" };
			// Follows the Next chain from a01 and stops when Next is empty or names the level
			// itself. prev is set before id moves on, which is what makes that self-check work.
			for (string id = "a01", prev = null; id != prev && id != ""; prev = id, id = LevelManager.Instance.GetById(id).Next)
			{
				// A level whose cutscene name is empty gives the key "_1", which the check below
				// skips.
				keys.AddRange(new[] { id + "_number", id + "_title", CutsceneManager.Instance.GetLevelCutscene(id) + "_1" });
				foreach (string goal in LevelManager.Instance.GetById(id).Goal)
				{
					// A goal reads "verb object count", such as "grow tulipplant 2". Empty goals
					// split into one part and are skipped. Any "#" left in the composed text
					// counts the goal as missing.
					string[] g = goal.Split(' ');
					if (g.Length == 3 && lang.GetGoalText(g[0], g[1], 0, int.Parse(g[2])).Contains("#")) missing.Add(id + ": " + goal);
				}
			}
			foreach (BalanceManager.ObjectData o in BalanceManager.Instance.Objects.Values)
				keys.Add(o.BaseId + "Name");
			foreach (string p in new[] { "noActors", "noAccess", "cantOpen", "NoManaStand", "UnloadSailboat", "noMana", "MaximumTNT", "MaximumO2" })
				keys.Add("problem" + p);
			foreach (string key in keys)
				if (key != "_1" && lang.GetTextOrNull(key) == null) missing.Add(key);
			Assert.Empty(missing);
			// Spot-checks that the English table is the one loaded.
			Assert.Equal("Play", lang.GetText("mmStartButton"));
		}
	}

	[Fact]
	public void GoalTextsComposeAmountsAndNounsWithSingleSpaces()
	{
		using (TestGame game = new TestGame().Start())
		{
			LangManager lang = LangManager.Instance;
			Assert.Equal("Clear 1 of 3 log piles", lang.GetGoalText("clear", "wood", 1, 3));
			// One to do: no amounts, the singular noun, and no gap where the amounts were.
			Assert.Equal("Clear the log pile", lang.GetGoalText("clear", "wood", 0, 1));
			// Zero of zero also takes the one-to-do form, with no amounts.
			Assert.Equal("Chase away the ghost", lang.GetGoalText("banish", "ghost", 0, 0));
			// Done: the amounts are left out.
			Assert.Equal("Grow roses", lang.GetGoalText("grow", "roseplant", 3, 3, true));
			Assert.Equal("Bonus: grow every plant to its finest bloom", lang.GetGoalText("bonusDesignRoses"));
		}
	}

	[Fact]
	public void CreditsComeBackByPage()
	{
		using (TestGame game = new TestGame().Start())
		{
			LangManager lang = LangManager.Instance;
			// creditsTextCount holds the number of credit entries as text; ToInt falls back to 0,
			// and then the loop reads none.
			int count = Utils.ToInt(lang.GetText("creditsTextCount"), 0);
			Dictionary<int, List<LangManager.CreditsText>> pages = new Dictionary<int, List<LangManager.CreditsText>>();
			for (int i = 1; i <= count; i++)
			{
				// Entries are grouped by their Page value, kept in the order of their numbers.
				LangManager.CreditsText ct = lang.GetCredits("creditsText" + i);
				if (!pages.ContainsKey(ct.Page)) pages[ct.Page] = new List<LangManager.CreditsText>();
				pages[ct.Page].Add(ct);
			}
			Assert.Equal(new[] { 1, 2 }, pages.Keys);
			Assert.True(pages[1][0].Header && !pages[1][0].SpaceBefore && pages[1][0].HasPolishOrEnglishChars);
			Assert.True(pages[2][0].Header && pages[2][0].SpaceBefore);
			Assert.False(pages[2][1].Header);
			// One past the count finds no entry.
			Assert.Null(lang.GetCredits("creditsText" + (count + 1)));
		}
	}

	[Fact]
	public void LevelDataIsFoundByIdAndByTheLoadedScene()
	{
		using (TestGame game = new TestGame().Start())
		{
			LevelManager.LevelData b04 = LevelManager.Instance.GetById("b04");
			// Time is a clock string; its time of day here is 300 seconds, so five minutes.
			Assert.Equal(300, DateTime.Parse(b04.Time).TimeOfDay.TotalSeconds);
			// Goal holds five slots here, with the unused ones empty.
			Assert.Equal(new[] { "grow tulipplant 2", "water tulipplant 2", "", "", "" }, b04.Goal);
			Assert.Equal(new[] { 0, 4, 2, 0, 0, 8 }, new[] { b04.WoodMana, b04.SeedMana, b04.ToolMana, b04.RockMana, b04.CashMana, b04.WaterMana });
			Assert.Equal("b05", b04.Next);
			Assert.Null(LevelManager.Instance.GetById("ID"));
			// No level scene is loaded yet, so there is no current level.
			Assert.Null(LevelManager.Instance.CurrentLevel);

			// A level scene holds its own LevelManager, which reads the level named like the scene.
			Application.LoadLevel("a02");
			game.WaitForScene("a02");
			Assert.Equal("a02", LevelManager.Instance.LevelID);
			Assert.Equal("a01", LevelManager.Instance.CurrentLevel.Prev);
			Assert.Equal("a03", LevelManager.Instance.CurrentLevel.Next);
			Assert.Equal("lb_google_a02", LevelManager.Instance.CurrentLevel.GoogleLeaderbordId);
		}
	}

	[Fact]
	public void EveryTrophyTheCodeNamesIsFoundById()
	{
		using (TestGame game = new TestGame().Start())
		{
			BalanceManager balance = BalanceManager.Instance;
			foreach (string file in Directory.GetFiles(SrcFolder(), "*.cs"))
				foreach (Match m in Regex.Matches(File.ReadAllText(file), "\"(trophy(Real|CE)\\w+)\""))
					Assert.True(balance.Trophy.ContainsKey(m.Groups[1].Value), m.Groups[1].Value);
			BalanceManager.TrophyData plants = balance.GetTrophyByRealId("trophyRealPlants");
			Assert.Equal(250f, plants.TrophyForGold);
			Assert.Equal("gp_achievement_22", plants.GoogleId);
			Assert.False(balance.Trophy.ContainsKey("TrophyRealID"));
			Assert.Equal(800, balance.GetVillaById("villaUpHouseBase").UpgradeCost);
		}
	}

	[Fact]
	public void ADeviceLanguageWithoutAFolderReadsEnglish()
	{
		// LC_ALL is saved and restored in finally because the TestGame static constructor sets it
		// to English for every test. Tests run one at a time, so the change cannot leak into
		// another running test.
		string before = Environment.GetEnvironmentVariable("LC_ALL");
		Environment.SetEnvironmentVariable("LC_ALL", "nl_NL.UTF-8");
		try
		{
			using (TestGame game = new TestGame().Start())
			{
				// No folder exists for Dutch, so the language falls back to English.
				Assert.Equal(SystemLanguage.English, LangManager.Instance.Language);
				Assert.Equal("EN-US", LangManager.Instance.LanguageCode);
				Assert.Equal("Play", LangManager.Instance.GetText("mmStartButton"));
				// Guide data loads from the English fallback too.
				Assert.NotNull(GuideManager.Instance.GetData("guideWorkers"));
			}
		}
		finally
		{
			Environment.SetEnvironmentVariable("LC_ALL", before);
		}
	}

	[Fact]
	public void LoadersSkipTheHeaderKeepTheFirstKeyIgnoreCaseAndPadShortRows()
	{
		// The game is created but started only after ResourcesPath points at the copy, so the
		// managers read the edited tables.
		string resources = Engine.ResourcesPath;
		using (TestGame game = new TestGame())
		{
			string copy = game.CopyResources();
			File.WriteAllText(Path.Combine(copy, "localization/EN-US/lang.txt"),
				"Key\tText\tGoalText\tFlag\tPage\nhello\tfirst\nHELLO\tsecond\nshort\n#sheet\nnext\tsecond sheet\n");
			string levels = Path.Combine(copy, "config/levelManager.txt");
			string[] rows = File.ReadAllLines(levels);
			// A row cut after its Next cell, as an editor that drops trailing empty cells writes it.
			string cut = string.Join("\t", rows[3].Split('\t'), 0, 22);
			// The new table holds the header, the cut a03 row, a row whose first cell is empty,
			// and finally the full first level row, which loading never reaches.
			File.WriteAllLines(levels, new[] { rows[0], cut, "\t" + rows[1].Substring(4), rows[1] });
			Engine.ResourcesPath = copy;
			try
			{
				game.Start();
				LangManager lang = LangManager.Instance;
				Assert.Null(lang.GetTextOrNull("Key"));
				Assert.Equal("first", lang.GetText("Hello"));
				Assert.Equal("", lang.GetText("short"));
				Assert.Equal("", lang.GetGoalText("hello"));
				Assert.Equal("second sheet", lang.GetText("next"));

				LevelManager.LevelData a03 = LevelManager.Instance.GetById("a03");
				Assert.Equal("a04", a03.Next);
				// Cells past the cut read as 0 and as "".
				Assert.Equal(0, a03.VanLev);
				Assert.Equal("", a03.IntroDialogue);
				// Loading stops at the first row without an id.
				Assert.Null(LevelManager.Instance.GetById("a01"));
			}
			finally
			{
				Engine.ResourcesPath = resources;
			}
		}
	}
}
