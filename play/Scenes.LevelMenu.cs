// The level map scenes: the regions of the main story (a region button named by its lang key, a
// minimap, a map holding the level buttons, a memorial), the map's menu buttons, the level and
// region info panels, the indicator and the map tutorial, with blank placeholder art; and the
// special chapter's map (CElevelMenu), built the same way with its one region's map open.
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>The region ids of the main story by level letter; the region button is named
	/// "region" + id (its lang key), the minimap and the map by the id.</summary>
	static readonly string[][] s_Regions = { new[] { "a", "Countryside" }, new[] { "b", "Seaside" }, new[] { "c", "Greece" }, new[] { "d", "Hamburg" }, new[] { "e", "Wales" } };

	/// <summary>The special chapter's one region, holding the "x" levels.</summary>
	static readonly string[][] s_CERegions = { new[] { "x", "Haunted" } };

	static void LevelMenuScene() { LevelMap(s_Regions, false); }

	/// <summary>LevelMenu's CE mode (picked by the scene name) does no region setup and wires no
	/// region button: the map is open from the start, with no region button, minimap or glow over
	/// it, and no region select button (CE mode would leave it shown, opening a region it never
	/// selects).</summary>
	static void CELevelMenuScene() { LevelMap(s_CERegions, true); }

	static void LevelMap(string[][] mapRegions, bool ce)
	{
		MenuCamera();
		int gui = LayerMask.NameToLayer("Gui");

		// LevelInfo before LevelMenu: its Start finds the labels that LevelMenu.Start fills.
		GameObject info = Obj("levelInfo", null, new Vector3(0, 0, -2));
		info.layer = gui;
		foreach (string part in new[] { "score", "title", "subtitle", "info" }) Label(part, info.transform);
		info.AddComponent<GuiResponsive>();
		LevelInfo levelInfo = info.AddComponent<LevelInfo>();

		GameObject regionInfo = Obj("regionInfo", null, new Vector3(0, -300, -2));
		regionInfo.layer = gui;
		Label("title", regionInfo.transform);
		Label("levelsCount", regionInfo.transform).transform.localPosition = new Vector3(0, -40, 0);
		regionInfo.AddComponent<GuiResponsive>().m_Anchor = GuiResponsive.GuiAnchor.LowerCenter;
		regionInfo.GetComponent<GuiResponsive>().m_Offset = new Vector2(0, 100);

		GameObject indicator = Obj("levelIndicator", null);
		Sprite(indicator, 120, 120);
		LevelIndicator levelIndicator = indicator.AddComponent<LevelIndicator>();
		levelIndicator.m_Offset = new Vector3(0, 0, 0.1f);
		levelIndicator.Min = 1f;
		levelIndicator.Max = 1.2f;
		levelIndicator.Time = 0.5f;

		GameObject tutorial = Obj("mapTutorial", null, new Vector3(0, 0, -2.5f));
		tutorial.layer = gui;
		Label("tutorialText", tutorial.transform);
		Tutorial tut = tutorial.AddComponent<Tutorial>();
		tutorial.SetActive(false);

		GameObject root = Obj("levelMenu", null);
		root.layer = gui;
		Transform t = root.transform;
		GameObject blur = Obj("blur", t, new Vector3(0, 0, -0.5f));
		Sprite(blur, Screen.width, Screen.height);
		blur.SetActive(false);
		GameObject glass = Obj("blurGlass", t, new Vector3(142, 968, -0.6f));
		Sprite(glass, 600, 300);
		glass.SetActive(false);

		List<string> ids = LevelIds();
		List<LevelMenu.Region> regions = new List<LevelMenu.Region>();
		for (int r = 0; r < mapRegions.Length; r++)
		{
			string letter = mapRegions[r][0], id = mapRegions[r][1];
			float x = -480 + 240 * r;
			LevelMenu.Region region = new LevelMenu.Region();
			region.Minimap = Obj(id, t, new Vector3(x, 60, 0.5f));
			Sprite(region.Minimap, 220, 220);
			region.Button = Button("region" + id, t, x, 60, 200, 200, false, true);
			Sprite(Obj("number", region.Button.transform, new Vector3(70, 70, -0.1f)), 40, 40).enabled = false;
			region.Button.transform.FindChild("number").gameObject.AddComponent<FrameAssist>().Frames = Frames("regionNumber", 49, 40, 40);
			region.Button.AddComponent<FrameAssist>().Frames = Frames("region" + id, 4, 200, 200);
			region.Memorial = Obj("memorial" + id, t, new Vector3(x, -100, 0.5f));
			Sprite(region.Memorial, 80, 80);
			Obj("particleSpot", region.Memorial.transform, new Vector3(0, 40, 0));
			region.Memorial.SetActive(false);
			GameObject glow = Obj("glow" + id, t, new Vector3(x, 60, 0.6f));
			glow.tag = "LevelMapGlow";
			Sprite(glow, 240, 240);

			region.Map = Obj(id, t, new Vector3(0, 0, -1));
			region.Map.layer = gui;
			Sprite(region.Map, Screen.width, Screen.height);
			GameObject levels = Obj("levels", region.Map.transform);
			levels.layer = gui;
			int n = 0;
			foreach (string level in ids)
				if (level.StartsWith(letter)) LevelMapButton(level, id, ++n, levels.transform, -450 + 150 * ((n - 1) % 7), 150 - 150 * ((n - 1) / 7));
			region.Map.SetActive(ce);
			if (ce) { region.Button.SetActive(false); region.Minimap.SetActive(false); glow.SetActive(false); }
			regions.Add(region);
		}

		GameObject buttons = Obj("levelMenuButtons", t, new Vector3(0, 0, -1.5f));
		buttons.layer = gui;
		Anchored("levelMainMenuButton", buttons.transform, GuiResponsive.GuiAnchor.LowerLeft, 140, 60, false);
		Anchored("levelPlayButton", buttons.transform, GuiResponsive.GuiAnchor.LowerRight, -140, 60);
		if (!ce) Anchored("levelSelectRegionButton", buttons.transform, GuiResponsive.GuiAnchor.LowerRight, -140, 60);
		Anchored("levelVillaButton", buttons.transform, GuiResponsive.GuiAnchor.LowerLeft, 400, 60, false);
		Anchored("levelTrophiesButton", buttons.transform, GuiResponsive.GuiAnchor.LowerLeft, 660, 60, false);
		Anchored("levelBackButton", buttons.transform, GuiResponsive.GuiAnchor.LowerLeft, 140, 60, false);

		LevelMenu menu = root.AddComponent<LevelMenu>();
		menu.m_levelMenuButtons = buttons.transform;
		menu.m_levelIndicator = levelIndicator;
		menu.m_LevelInfo = levelInfo;
		menu.m_Blur = blur;
		menu.m_BlurGlass = glass;
		menu.m_Regions = regions.ToArray();
		menu.m_GoldNode = Frames("nodeGold", 4);
		menu.m_SilverNode = Frames("nodeSilver", 4);
		menu.m_BronzeNode = Frames("nodeBronze", 4);
		menu.m_Tutorial = tut;
		menu.m_ConfirmMenuPrefab = Engine.Prefab(ConfirmMenuPrefab);
		menu.m_LevelRewardBonusPrefab = Engine.Prefab(() => LevelRewardIcon("levelRewardBonus"));
		menu.m_LevelRewardDevPrefab = Engine.Prefab(() => LevelRewardIcon("levelRewardDev"));
		menu.m_UnlockParticlesPrefab = Engine.Prefab(() =>
		{
			GameObject p = Obj("levelUnlockParticles", null, typeof(LevelUnlockParticles));
			Obj("particles", p.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>().playOnAwake = false;
			return p;
		});
	}

	/// <summary>A level button levelBtn&lt;id&gt; of the map: its node frames (normal, over, click,
	/// locked), the region it lies in and its number.</summary>
	static void LevelMapButton(string level, string region, int digit, Transform levels, float x, float y)
	{
		GameObject b = Button("levelBtn" + level, levels, x, y, 100, 100, false, true);
		b.AddComponent<FrameAssist>().Frames = Frames("node", 4);
		GameObject number = Obj("number", b.transform, new Vector3(0, 0, -0.1f));
		number.layer = b.layer;
		Sprite(number, 40, 40).enabled = false;
		number.AddComponent<FrameAssist>().Frames = Frames("digit", 10, 40, 40);
		DynamicFields fields = b.AddComponent<DynamicFields>();
		fields.AddField(new DynamicFields.Field("region", region));
		fields.AddField(new DynamicFields.Field("digit", digit.ToString()));
		b.AddComponent<LevelButton>();
	}

	static GameObject LevelRewardIcon(string name)
	{
		GameObject r = Obj(name, null, typeof(LevelReward));
		Sprite(r, 30, 30);
		r.AddComponent<FrameAssist>().Frames = Frames(name, 2, 30, 30);
		return r;
	}

	/// <summary>The level ids of the level table, in its order.</summary>
	static List<string> LevelIds()
	{
		List<string> ids = new List<string>();
		string table = System.IO.File.ReadAllText(System.IO.Path.Combine(Engine.ResourcesPath, "config", "levelManager.txt"));
		foreach (string line in table.Split('\n'))
		{
			string id = line.Split('\t')[0].Trim();
			if (id.Length == 3 && char.IsLetter(id[0]) && char.IsDigit(id[1])) ids.Add(id);
		}
		return ids;
	}
}
