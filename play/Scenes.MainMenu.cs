// The main menu scene, the dialogs that MainMenu instantiates, and the cutscene scene.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>
	/// Villa creates the elements in this order, so it is also their child order under
	/// villaUpgrades.
	/// </summary>
	static readonly string[] s_VillaElements = { "villaUpHouseExtension", "villaUpExtensionRoof", "villaUpGarage", "villaUpGarageRoof",
		"villaUpHouseBaseRoof", "villaUpHouseBase", "villaUpHouseBaseB", "villaUpBalcony", "villaUpChimney", "villaUpRockeryA",
		"villaUpRockeryB", "villaUpPond", "villaUpBillboard", "villaUpFlags", "villaUpSmallSign" };

	/// <summary>A GUI button: blank sprite, box collider, GuiBehavior, and a label child when text is given.</summary>
	public static GameObject Button(string name, Transform parent, float x, float y, float width = 240, float height = 70, bool label = true, bool polygon = false)
	{
		// The button sits at z -0.5 in front of any parent that has no MainMenu component, and at
		// z 0 on a MainMenu root or with no parent. MainMenuScene adds MainMenu to its root only
		// after building its buttons, so those buttons are also placed at -0.5 when they are made.
		GameObject go = Obj(name, parent, new Vector3(x, y, parent != null && parent.GetComponent<MainMenu>() == null ? -0.5f : 0f));
		// LevelPlay's main camera culls the Gui layer, so buttons on this layer are drawn and hit
		// only by the GUI camera.
		go.layer = LayerMask.NameToLayer("Gui");
		Sprite(go, width, height);
		// A polygon collider is used when asked for, otherwise a box collider; both are sized to
		// the sprite's width and height.
		if (polygon) Polygon(go, width, height);
		else Box(go, width, height);
		go.AddComponent<GuiBehavior>();
		// The label child is always named "label" and is made only when label is true. Icon-only
		// buttons pass false.
		if (label) Label("label", go.transform);
		return go;
	}

	/// <summary>A button kept at an anchor of the GUI view.</summary>
	static GameObject Anchored(string name, Transform parent, GuiResponsive.GuiAnchor anchor, float x, float y, bool label = true)
	{
		// The button starts at 0,0 with the default 240x70 size. Its on-screen place comes only
		// from the GuiResponsive anchor plus offset, so the x and y passed here are offsets from
		// that anchor.
		GameObject go = Button(name, parent, 0, 0, 240, 70, label);
		GuiResponsive r = go.AddComponent<GuiResponsive>();
		r.m_Anchor = anchor;
		r.m_Offset = new Vector2(x, y);
		return go;
	}

	/// <summary>A dialog's root on the GUI layer, in front of the menu by depth, with a full-screen
	/// background that takes the taps behind the dialog.</summary>
	static GameObject Dialog(string name, float depth, Type behaviour, bool polygon = false)
	{
		// A larger depth puts the root nearer the camera. The message menu (depth 4, z -4) covers
		// the confirm menu (depth 3), and the credits menu (depth 0) is the farthest back.
		GameObject root = Obj(name, null, new Vector3(0, 0, -depth));
		root.layer = LayerMask.NameToLayer("Gui");
		// At local z 0.5, the background sits behind the dialog's buttons (-0.5) and behind the
		// labels that callers move to z -0.5.
		GameObject bg = Obj("background", root.transform, new Vector3(0, 0, 0.5f));
		bg.layer = root.layer;
		Sprite(bg, Screen.width, Screen.height);
		// The full-screen collider takes taps aimed at anything behind the dialog. The polygon
		// option lets ConfirmMenuPrefab match the polygon colliders of its own buttons.
		if (polygon) Polygon(bg, Screen.width, Screen.height);
		else Box(bg, Screen.width, Screen.height);
		// With a null behaviour, the caller adds its component itself after building the children.
		if (behaviour != null) root.AddComponent(behaviour);
		return root;
	}

	static void MainMenuScene()
	{
		MenuCamera();

		// At z 10 the villa backdrop lies behind the menu root, which sits at z 0.
		Villa(new Vector3(0, 0, 10));

		GameObject root = Obj("mainMenu", null);
		root.layer = LayerMask.NameToLayer("Gui");
		Transform t = root.transform;
		GameObject start = Anchored("mmStartButton", t, GuiResponsive.GuiAnchor.MiddleRight, -200, 150);
		// Only the start button gets frame animation, with four mmStart frames.
		start.AddComponent<FrameAssist>().Frames = Frames("mmStart", 4);
		Anchored("mmOptionsButton", t, GuiResponsive.GuiAnchor.MiddleRight, -200, 60);
		Anchored("mmCreditsButton", t, GuiResponsive.GuiAnchor.MiddleRight, -200, -30);
		Anchored("mmChangePlayerButton", t, GuiResponsive.GuiAnchor.MiddleRight, -200, -32);
		Anchored("mmExtrasButton", t, GuiResponsive.GuiAnchor.MiddleLeft, 200, 150);
		GameObject board = Obj("mmBoard", t);
		board.layer = root.layer;
		// The welcome board keeps its place relative to the upper-right corner of the view: 240
		// left and 28 up.
		board.AddComponent<GuiResponsive>().m_Anchor = GuiResponsive.GuiAnchor.UpperRight;
		board.GetComponent<GuiResponsive>().m_Offset = new Vector2(-240, 28);
		Label("mmWelcome", board.transform);
		Button("mmUnlockNowButton", t, 440, -330);
		Button("mmQuitButton", t, 440, -250);
		GameObject promo = Button("mmAMPromoButton", t, -580, -340, 100, 80, false);
		// The discount label hangs under its own sprite object, at (40, 30) from the promo
		// button's centre.
		Label("discount", Obj("AMPromoDiscount", promo.transform, new Vector3(40, 30, 0), typeof(SpriteRenderer)).transform);
		promo.AddComponent<SparkPromoDiscount>();
		Button("mmAMMoreGamesButton", t, -460, -340, 100, 80, false);
		Button("mmAMRateMe", t, -340, -340, 100, 80, false);
		Button("mmGameCenterButton", t, -220, -340, 100, 80, false);
		Button("mmGameCircleButton", t, -220, -340, 100, 80, false);
		Button("mmGoogleAchievementsButton", t, -220, -340, 100, 80, false);
		Button("mmGoogleLeaderboardsButton", t, -100, -340, 100, 80, false);
		Sprite(Obj("mmlogo", t, new Vector3(-400, 280, 0)), 400, 160);

		// MainMenu is added after every child exists. Each dialog field holds a builder passed
		// through Engine.Prefab rather than a built object.
		MainMenu menu = root.AddComponent<MainMenu>();
		menu.m_PlayFull = Frames("mmPlayFull", 4);
		menu.m_ConfirmMenuPrefab = Engine.Prefab(ConfirmMenuPrefab);
		menu.m_MessageMenuPrefab = Engine.Prefab(MessageMenuPrefab);
		menu.m_PlayerListPrefab = Engine.Prefab(PlayerListPrefab);
		menu.m_PlayerCreateMenuPrefab = Engine.Prefab(PlayerCreateMenuPrefab);
		menu.m_SettingsMenuPrefab = Engine.Prefab(SettingsMenuPrefab);
		menu.m_CreditsMenuPrefab = Engine.Prefab(CreditsMenuPrefab);
		MainMenuExtras();
	}

	/// <summary>The villa backdrop: each upgrade element with its variants 1..3, and the decor objects.</summary>
	static void Villa(Vector3 at)
	{
		GameObject villa = Obj("villaUpgrades", null, at);
		foreach (string name in s_VillaElements)
		{
			GameObject element = Obj(name, villa.transform);
			Sprite(element);
			// Each element gets three variant children, name1 to name3, each with a sprite and a
			// VillaSubupgradeElement. VillaUpgradeElement is added to the element after its
			// variants.
			for (int i = 1; i <= 3; i++) Sprite(Obj(name + i, element.transform, typeof(VillaSubupgradeElement)));
			element.AddComponent<VillaUpgradeElement>();
		}
		villa.AddComponent<VillaMenu>();
		GameObject wedding = Obj("villaWeddingStuff", null, at);
		Sprite(Obj("decor", wedding.transform));
		GameObject workers = Obj("villaWorkers", null, at);
		Sprite(Obj("worker", workers.transform));
		// The fumarole's particles stay off until something plays them.
		Obj("villaFumarole", null, at, typeof(ParticleSystem)).GetComponent<ParticleSystem>().playOnAwake = false;
		foreach (string water in new[] { "villaFountainWaterA", "villaFountainWaterB", "villaWaterfall" }) Sprite(Obj(water, null, at));
	}

	static GameObject ConfirmMenuPrefab()
	{
		GameObject root = Dialog("confirmMenu", 3, typeof(ConfirmMenu), true);
		// The yes and no buttons sit 140 either side of the centre, 80 below it.
		Button("confirmYes", root.transform, -140, -80, polygon: true);
		Button("confirmNo", root.transform, 140, -80, polygon: true);
		Label("confirmText", root.transform).transform.localPosition = new Vector3(0, 60, -0.5f);
		return root;
	}

	static GameObject MessageMenuPrefab()
	{
		GameObject root = Dialog("messageMenu", 4, null);
		Label("messageText", root.transform).transform.localPosition = new Vector3(0, 60, -0.5f);
		Button("messageOk", root.transform, 0, -80);
		root.AddComponent<MessageMenu>();
		return root;
	}

	static GameObject PlayerListPrefab()
	{
		GameObject root = Dialog("playerList", 1, null);
		Label("playerListTitle", root.transform).transform.localPosition = new Vector3(0, 300, -0.5f);
		for (int i = 1; i <= 5; i++)
		{
			// Slot rows are 90 apart: slot 1 at y 170, slot 5 at y -190. Each slot's 120-wide
			// delete button sits at x 160 on the same row.
			Button("playerSlot" + i, root.transform, -60, 260 - 90 * i);
			Button("playerDelete" + i, root.transform, 160, 260 - 90 * i, 120, 70);
		}
		Button("playerNewButton", root.transform, -150, -330);
		Button("playerSelectButton", root.transform, 150, -330);
		root.AddComponent<PlayerList>();
		return root;
	}

	static GameObject PlayerCreateMenuPrefab()
	{
		GameObject root = Dialog("playerCreateMenu", 2, null);
		Label("createTitle", root.transform).transform.localPosition = new Vector3(0, 120, -0.5f);
		Label("createName", root.transform).transform.localPosition = new Vector3(0, 30, -0.5f);
		Button("createStartButton", root.transform, -140, -80);
		Button("createCancelButton", root.transform, 140, -80);
		root.AddComponent<PlayerCreateMenu>();
		return root;
	}

	static GameObject SettingsMenuPrefab()
	{
		GameObject root = Dialog("settingsMenu", 1, null);
		Label("settingsTitle", root.transform).transform.localPosition = new Vector3(0, 330, -0.5f);
		string[] rows = { "settingsMusic", "settingsSound", "settingsVoice", "settingsTutorials", "settingsProgressBars", "settingsResolution" };
		for (int i = 0; i < rows.Length; i++)
		{
			// Rows step down by 85 from 240: music at 240, resolution at -185.
			float y = 240 - 85 * i;
			Button(rows[i], root.transform, 0, y, 360, 70);
			// Only the first three rows (music, sound, voice) get Down and Up buttons, at x -260
			// and 260.
			if (i < 3)
			{
				Button(rows[i] + "Down", root.transform, -260, y, 100, 70, false);
				Button(rows[i] + "Up", root.transform, 260, y, 100, 70, false);
			}
		}
		Button("settingsClose", root.transform, 0, -330);
		root.AddComponent<SettingsMenu>();
		return root;
	}

	static GameObject CreditsMenuPrefab()
	{
		GameObject root = Dialog("creditsMenu", 0, null);
		// This lookup depends on Dialog naming its full-screen child "background".
		root.transform.FindChild("background").gameObject.AddComponent<CreditsMenuBg>();
		Button("btnBack", root.transform, 0, -330);
		CreditsMenu credits = root.AddComponent<CreditsMenu>();
		// Each instance of this prefab is a lone creditsText label with no parent.
		credits.m_CreditsTextPrefab = Engine.Prefab(() => Label("creditsText", null).gameObject);
		return root;
	}

	static void CutsceneMenuScene()
	{
		MenuCamera();
		GameObject root = Obj("cutsceneMenu", null);
		root.layer = LayerMask.NameToLayer("Gui");
		GameObject page = Obj("cutscenePage", root.transform);
		page.layer = root.layer;
		Sprite(page, Screen.width, Screen.height);
		// The full-screen box on the page takes taps anywhere on the cutscene. The text sits 250
		// below the centre, in front of the page at z -0.5.
		Box(page, Screen.width, Screen.height);
		Label("cutsceneText", root.transform).transform.localPosition = new Vector3(0, -250, -0.5f);
		Sprite(Obj("cutsceneImage", root.transform), 800, 400);
		Button("cutsceneSkip", root.transform, 520, -340, 200, 70);
		root.AddComponent<CutsceneMenu>();
	}
}
