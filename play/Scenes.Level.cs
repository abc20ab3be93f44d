// The level scenes (named by level id): what GameWorld, LevelManager and IngameMenu need to start
// the level and run its clock, with IngameMenu's prefabs as plain objects; the level's field,
// objects and creatures are laid out in Scenes.LevelPlay.cs.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>Registers the level builder under every level id of the level table.</summary>
	static void RegisterLevels()
	{
		foreach (string id in LevelIds())
			if (!Engine.HasScene(id)) Engine.RegisterScene(id, Level);
	}

	static void Level()
	{
		Camera gui = GuiCamera();
		Camera main = Camera("Main Camera", "MainCamera", 384, 0);
		main.gameObject.AddComponent<CameraPinch>().MinOrthographicSize = 220;

		Obj("LevelManager", null, typeof(LevelManager));

		// IngameMenu before GameWorld: GameWorld.Awake looks it up by tag, and its Start sets up the
		// clock that GameWorld.Start initializes.
		GameObject menuObj = Obj("IngameMenu", null);
		menuObj.tag = "IngameMenu";
		IngameMenu menu = menuObj.AddComponent<IngameMenu>();
		menu.m_ClockPrefab = Engine.Prefab(ClockPrefab);
		menu.m_ScorePrefab = Engine.Prefab(() => { GameObject s = GuiObj("score", typeof(GuiBehavior), typeof(GuiResponsive), typeof(Score)); Label("scoreText", s.transform, "0"); return s; });
		menu.m_GoalMenuPrefab = Engine.Prefab(GoalMenuPrefab);
		menu.m_GoalPrefab = Engine.Prefab(() => { GameObject g = GuiObj("goal", typeof(Goal)); Label("goalText", g.transform); return g; });
		menu.m_BriefingMenuPrefab = Engine.Prefab(() => { GameObject b = GuiObj("briefingMenu", typeof(BriefingMenu)); Label("title", b.transform); Label("goals", b.transform); return b; });
		menu.m_DialogueMenuPrefab = Engine.Prefab(() => { GameObject d = GuiObj("dialogueMenu", typeof(DialogueMenu)); Label("dialogueText", d.transform); return d; });
		menu.m_IngameSubtitlesPrefab = Engine.Prefab(SubtitlesPrefab);
		menu.m_MenuButtonPrefab = Engine.Prefab(MenuButtonPrefab);
		menu.m_TutorialPrefab = Engine.Prefab(() => { GameObject t = GuiObj("tutorial", typeof(Tutorial)); Label("tutorialText", t.transform); return t; });
		menu.m_BonusMenuPrefab = Engine.Prefab(() => GuiObj("bonusMenu", typeof(BonusMenu)));
		LevelEnd(menu);

		Obj("GameWorld", null, typeof(GameWorld));
		LevelPlay();
	}

	/// <summary>An object on the Gui layer with a blank sprite (no collider: a tap on the level is not a
	/// tap on the GUI).</summary>
	static GameObject GuiObj(string name, params Type[] components)
	{
		GameObject go = Obj(name, null);
		Sprite(go);
		foreach (Type t in components) go.AddComponent(t);
		Layer(go, "Gui");
		return go;
	}

	static GameObject ClockPrefab()
	{
		GameObject c = GuiObj("clock", typeof(GuiBehavior), typeof(GuiResponsive), typeof(Clock));
		Label("clockText", c.transform);
		foreach (string bar in new[] { "gold", "silver" })
		{
			GameObject b = Obj(bar, c.transform);
			Sprite(b);
			b.AddComponent<GuiProgressbar>();
		}
		Sprite(Obj("tag", c.transform));
		Layer(c, "Gui");
		return c;
	}

	static GameObject SubtitlesPrefab()
	{
		GameObject s = GuiObj("ingameSubtitles", typeof(IngameSubtitles));
		foreach (string part in new[] { "ingameProblemW", "ingameProblemMid", "ingameProblemE" }) Sprite(Obj(part, s.transform));
		Label("ingameSubtitlesText", s.transform);
		IngameSubtitles sub = s.GetComponent<IngameSubtitles>();
		sub.m_FadeInTime = 0.5f;
		sub.m_FadeOutTime = 0.5f;
		sub.m_FadeOutDelay = 3f;
		sub.m_ResourcePrefab = Engine.Prefab(() => { GameObject r = GuiObj("resource", typeof(GuiBehavior)); Label("amount", r.transform); return r; });
		Layer(s, "Gui");
		return s;
	}

	static GameObject MenuButtonPrefab()
	{
		GameObject root = Obj("menuButtonRoot", null);
		GameObject b = GuiObj("menuButton", typeof(GuiResponsive));
		b.GetComponent<GuiResponsive>().m_Anchor = GuiResponsive.GuiAnchor.UpperRight;
		b.GetComponent<GuiResponsive>().m_Offset = new Vector2(-120, -50);
		Box(b, 200, 70);
		b.transform.SetParent(root.transform, false);
		Label("menuButtonText", b.transform);
		MenuButton mb = b.AddComponent<MenuButton>();
		mb.m_PauseMenuPrefab = Engine.Prefab(PauseMenuPrefab);
		return root;
	}
}
