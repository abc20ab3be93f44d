// The components of the boot, achievements tool and samples scenes and the main menu's managers, as
// play/ builds them: typed commands, and the rules they rest on (the resolution whitelist, the font
// overrides).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>
/// Each test starts the game or a named scene through TestGame, sets the machine's state through
/// environment variables, Time.FrameStep or files in DataPath, then checks the screen, the settings
/// or the saved data.
/// </summary>
public class ExtrasTests
{
	/// <summary>Runs the body with the machine's resolutions set, then forgets them.</summary>
	static void WithResolutions(string list, Action body)
	{
		// Sets the variable for the whole process; the finally clears it even when an assert in
		// the body throws, so later tests do not inherit the list.
		Environment.SetEnvironmentVariable("SCREEN_RESOLUTIONS", list);
		try { body(); }
		finally { Environment.SetEnvironmentVariable("SCREEN_RESOLUTIONS", null); }
	}

	[Fact]
	public void ScreenshotKeyWritesAScreenshot()
	{
		using (TestGame game = InMenu())
		{
			game.Do("key BackQuote");
			// A PNG file begins with byte 0x89 and then the letters PNG, so bytes 1 to 3 show the
			// format.
			byte[] png = File.ReadAllBytes(Path.Combine(game.DataPath, "Screenshot.png"));
			Assert.Equal("PNG", System.Text.Encoding.ASCII.GetString(png, 1, 3));
		}
	}

	[Fact]
	public void OptionsListTheKeptResolutionsAndTheButtonAppliesTheBest()
	{
		WithResolutions("800x600 1024x768 1280x800 1366x768 1920x1080", () =>
		{
			using (TestGame game = InMenu())
			{
				game.Do("click mmOptionsButton");
				// Of the five, 800x600 and 1280x800 are dropped while 4x3 and the two 16x9 sizes
				// are kept; the button then applies the largest, 1920x1080, within two seconds.
				Assert.Equal("Resolution: 1024x768, 1366x768, 1920x1080", Text("settingsResolution/label"));
				game.Do("click settingsResolution", "wait 2");
				Assert.Equal(new[] { 1920, 1080 }, new[] { Screen.width, Screen.height });
			}
		});
	}

	/// <summary>Only whitelisted sizes; of the wide ones only the most common ratio group (ties to
	/// 16x9, then 16x10), 4x3 always; with none the best is 1366x768.</summary>
	[Theory]
	[InlineData("1280x800 1680x1050 1366x768 1024x768 800x600", "1024x768 1280x800 1680x1050", "1680x1050")]
	[InlineData("1280x800 1366x768", "1366x768", "1366x768")]
	[InlineData("2560x1600 2880x1800 1920x1080", "2560x1600 2880x1800", "2880x1800")]
	[InlineData("800x600 1280x720", "", "1366x768")]
	public void ResolutionWhitelistKeepsTheMostCommonRatioGroup(string machine, string kept, string best)
	{
		// First row traced: 800x600 is not whitelisted, 1024x768 stays as 4x3, the 16x10 group
		// (1280x800, 1680x1050) outnumbers 16x9 (1366x768) two to one, and the largest kept,
		// 1680x1050, is applied; in the second row one against one ties to 1366x768, and in the
		// last nothing is kept.
		WithResolutions(machine, () =>
		{
			using (TestGame game = new TestGame().Start())
			{
				game.WaitForScene("mainMenu");
				Assert.Equal(kept, string.Join(" ", SettingsMenu.ResolutionList.Select(r => r.width + "x" + r.height)));
				// SetNewResolution applies the best kept size; sixty frames let the change reach
				// Screen.
				ResolutionManager.Instance.SetNewResolution();
				game.Player.Frames(60);
				Assert.Equal(best, Screen.width + "x" + Screen.height);
			}
		});
	}

	[Fact]
	public void GuideDataAnswersAnIdOfTheTableAndNullOtherwise()
	{
		using (TestGame game = new TestGame().Start())
		{
			game.WaitForScene("mainMenu");
			// A known id gives its image name and text; both "Key" and an id not in the table give
			// null.
			GuideManager.GuideData data = GuideManager.Instance.GetData("guideWorkers");
			Assert.Equal("guide_workers", data.Image);
			Assert.StartsWith("Tap an object", data.Text);
			Assert.Null(GuideManager.Instance.GetData("Key"));
			Assert.Null(GuideManager.Instance.GetData("guideNothing"));
		}
	}

	/// <summary>The general settings, then the entry of the device's language over them; both offsets add.</summary>
	[Theory]
	[InlineData("en_US.UTF-8", 44f, 0.2f, 3.2f)]
	[InlineData("de_DE.UTF-8", 36f, 1f, 3.1f)]
	[InlineData("fr_FR.UTF-8", 48f, 0.2f, 3.1f)]
	public void LabelGetsItsLanguagesColourSizeAndAShadow(string locale, float size, float blue, float y)
	{
		// LC_ALL picks the device language for the label; the finally puts back en_US.UTF-8, the
		// value of the first row, rather than clearing it.
		Environment.SetEnvironmentVariable("LC_ALL", locale);
		try
		{
			using (TestGame game = new TestGame().Start("samples"))
			{
				GameObject label = Player.FindActive("sampleLabel");
				TMPro.TextMeshPro text = label.GetComponent<TMPro.TextMeshPro>();
				Assert.Equal(size, text.fontSize);
				Assert.Equal(blue, text.color.b, 3);
				Assert.Equal(y, label.transform.position.y, 3);
				// The shadow is a separate TextMesh with the same text, 0.05 to the right of and
				// below the label, drawn at sorting order -1.
				TextMesh shadow = label.GetComponent<LabelSimpleShadow>().ShadowLabel;
				Assert.Equal("iTween samples", shadow.text);
				Assert.Equal(0.05f, shadow.transform.position.x, 3);
				Assert.Equal(y - 0.05f, shadow.transform.position.y, 3);
				Assert.Equal(-1, shadow.renderer.sortingOrder);
			}
		}
		finally { Environment.SetEnvironmentVariable("LC_ALL", "en_US.UTF-8"); }
	}

	[Fact]
	public void ParticlesStopOnASlowDeviceAndPlayAgainOnAFastOne()
	{
		using (TestGame game = new TestGame().Start("samples"))
		{
			ParticleSystem particles = Player.FindActive("sampleParticles").GetComponent<ParticleSystem>();
			Assert.True(particles.isPlaying);
			// At 15 frames a second the twenty frames count as slow and stop the particles; at 30,
			// thirty-five frames bring them back.
			Time.FrameStep = 1f / 15f;
			game.Player.Frames(20);
			Assert.False(particles.isPlaying);
			Time.FrameStep = 1f / 30f;
			game.Player.Frames(35);
			Assert.True(particles.isPlaying);
		}
	}

	[Fact]
	public void SamplesMoveAndRotateOverTime()
	{
		using (TestGame game = new TestGame().Start("samples"))
		{
			Transform move = Player.FindActive("moveSample").transform, rotate = Player.FindActive("rotateSample").transform;
			// After 0.8 seconds the moving sample's x must be above -3 and the rotating one must
			// have turned about x.
			game.Do("wait 0.8");
			Assert.True(move.position.x > -3f);
			Assert.True(rotate.rotation.eulerAngles.x > 0f);
		}
	}

	[Fact]
	public void AchievementsToolShowsEachTrophyAndAClickUnlocksIt()
	{
		using (TestGame game = InMenu())
		{
			// Restart loads the tool scene in place of the menu; one button must show for each
			// trophy in BalanceManager's table.
			game.Restart("achievementsTestTool");
			Assert.Equal(BalanceManager.Instance.Trophy.Count, Player.VisibleTexts().Count(t => t.Key.StartsWith("achievementsTestTool/trophyButton")));
			Assert.Equal("trophyRealA01", Text("trophyButton1/Text"));
			// A click sets the trophy straight to LEVEL3 and logs its id.
			game.Do("click trophyButton1");
			Assert.Equal(TrophyKind.LEVEL3, SaveManager.Instance.ProfileData.GetTrophyLevel("trophyRealA01"));
			Assert.Contains("log trophyRealA01", game.Output.ToString());
		}
	}

	[Fact]
	public void BootFetchesAMissingExpansionFileThenSplashesAndLaterGoesStraightToTheMenu()
	{
		using (TestGame game = new TestGame().Start("boot"))
		{
			// The first boot finds no main.obb, writes it to DataPath and goes on to the splash
			// screen; the second boot, with the file present, must reach the main menu within the
			// limit of 1 passed to WaitForScene.
			game.WaitForScene("splashScreen");
			Assert.True(File.Exists(Path.Combine(game.DataPath, "main.obb")));
			game.Restart("boot");
			game.WaitForScene("mainMenu", 1);
		}
	}

	/// <summary>The fetched file is gone when it is read (a failed load): it is fetched again.</summary>
	[Fact]
	public void BootFetchesAgainWhenTheExpansionFileCantBeRead()
	{
		using (TestGame game = new TestGame().Start("boot"))
		{
			// Deleting main.obb while the boot runs makes the later read fail; the splash screen
			// must still come, after a second fetch.
			File.Delete(Path.Combine(game.DataPath, "main.obb"));
			game.WaitForScene("splashScreen");
		}
	}
}
