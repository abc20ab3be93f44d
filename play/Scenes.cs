// The scene builders: each creates what its scene's scripts look up, with blank placeholder art.
using System;
using UnityEngine;

public static partial class Scenes
{
	public static void RegisterAll()
	{
		Engine.RegisterScene("splashScreen", SplashScreen);
	}

	/// <summary>The first scene; its contents come with the splash screen.</summary>
	static void SplashScreen()
	{
	}
}
