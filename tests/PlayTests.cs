/*
 * Checks the bare runner: Start opens on the splash scene, each frame advances Time.time by
 * Time.FrameStep, quit sets the quit flag, and Program.Main with a level id after the data path
 * returns 2 without loading any scene or object.
 */
using UnityEngine;
using Xunit;

public class PlayTests
{
	[Fact]
	public void StartRunsFramesAndQuits()
	{
		using (TestGame game = new TestGame().Start())
		{
			Assert.Equal("splashScreen", Application.loadedLevelName);
			float before = Time.time;
			game.Player.Command("frames 10");
			Assert.Equal(before + 10 * Time.FrameStep, Time.time, 3);
			game.Player.Command("quit");
			Assert.True(game.Player.Quit);
		}
	}

	[Fact]
	public void FirstSceneRefusesALevelId()
	{
		using (TestGame game = new TestGame())
		{
			Assert.Equal(2, Program.Main(new[] { game.DataPath, "c09" }));
			Assert.Equal("", Application.loadedLevelName);
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<GameObject>());
		}
	}
}
