// The main menu scene and the prefabs that MainMenu instantiates.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	static void MainMenuScene()
	{
		GuiCamera();
		Camera main = Camera("Main Camera", "MainCamera", Screen.height / 2f, 0);
		main.gameObject.AddComponent<SparkPromoCameraHelper>();
	}
}
