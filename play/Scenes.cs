// The scene builders: each creates what its scene's scripts look up, with blank placeholder art.
// Builders of one scene or a few live in Scenes.<Name>.cs beside this file.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	public static void RegisterAll()
	{
		Engine.RegisterScene("splashScreen", SplashScreen);
		Engine.RegisterScene("mainMenu", MainMenuScene);
		Engine.RegisterScene("cutsceneMenu", CutsceneMenuScene);
		Engine.RegisterScene("levelMenu", LevelMenuScene);
		Engine.RegisterScene("CElevelMenu", CELevelMenuScene);
		Engine.RegisterScene("paywall", PaywallScene);
		Engine.RegisterScene("villaMenu", VillaMenuScene);
		RegisterLevels();
		RegisterExtras();
	}

	/// <summary>The GUI camera counts in pixels; the main camera looks at the world.</summary>
	static Camera GuiCamera()
	{
		Camera gui = Camera("GuiCamera", "GuiCamera", Screen.height / 2f, 1);
		gui.gameObject.AddComponent<SortedRaycast>();
		gui.cullingMask = 1 << LayerMask.NameToLayer("Gui");
		return gui;
	}

	/// <summary>The one camera of a menu scene: main camera, GUI input and the promo pages
	/// (SparkPromoCameraHelper takes the GUI camera when there is one, and the menus use Camera.main).</summary>
	static Camera MenuCamera()
	{
		Camera main = Camera("Main Camera", "MainCamera", Screen.height / 2f, 0);
		main.gameObject.AddComponent<SortedRaycast>();
		main.gameObject.AddComponent<SparkPromoCameraHelper>();
		return main;
	}

	/// <summary>The first scene: the managers that live across scenes, then the promo landing page,
	/// then the splash, which moves on to the main menu.</summary>
	static void SplashScreen()
	{
		Obj("SaveManager", null, typeof(SaveManager));
		PreLoadingSplashManager preload = Obj("PreLoadingSplashManager", null).AddComponent<PreLoadingSplashManager>();
		preload.m_LoadingSplashPrefab = Engine.Prefab(() => { GameObject s = Obj("loadingSplash", null); Sprite(s, Screen.width, Screen.height); return s; });

		GameObject menu = Obj("splashScreenMenu", null);
		Sprite(Obj("splash", menu.transform), Screen.width, Screen.height);
		SplashScreenMenu splash = menu.AddComponent<SplashScreenMenu>();

		Camera main = Camera("Main Camera", "MainCamera", Screen.height / 2f, 0);
		main.gameObject.AddComponent<SparkPromoCameraHelper>().m_splashMenu = splash;
	}
}
