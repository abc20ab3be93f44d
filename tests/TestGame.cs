// Starts the game for a test the way play/ does: a fresh engine, an empty data folder, the scenes
// registered, and a Player to type commands into.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TestGame : IDisposable
{
	public readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	public readonly StringWriter Output = new StringWriter();
	public Player Player;

	public TestGame()
	{
		Engine.Reset();
		Engine.DataPath = DataPath;
		Directory.CreateDirectory(DataPath);
		Scenes.RegisterAll();
		Player = new Player(Output);
	}

	/// <summary>Starts the program from its first scene, as play/ does.</summary>
	public TestGame Start() { Player.Start(); return this; }

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}
}
