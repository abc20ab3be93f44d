// A level's end and its pause menu: the prefabs IngameMenu, GoalMenu and MenuButton instantiate for
// the goals' effects and bonus goal, the finish button by the Van, the fireworks, the summary, the
// story page, the trophy notice, and the pause menu with its confirm and settings dialogs.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>IngameMenu's prefabs for the level's end, with its inspector values.</summary>
	static void LevelEnd(IngameMenu menu)
	{
		menu.m_GoalEffectPrefab = Engine.Prefab(() => Effect("goalEffect"));
		menu.m_FireworksPrefab = Engine.Prefab(() => Effect("fireworks"));
		menu.m_finishButtonForeworksPrefab = Engine.Prefab(() => Effect("finishButtonFireworks", true));
		menu.m_finishButtonPrefab = Engine.Prefab(FinishButtonPrefab);
		menu.m_SummaryMenuPrefab = Engine.Prefab(SummaryMenuPrefab);
		menu.m_StoryMenuPrefab = Engine.Prefab(() => { GameObject s = Dialog("storyMenu", 3, null); Label("storyText", s.transform); s.AddComponent<StoryMenu>(); return s; });
		menu.m_TrophyPrefab = Engine.Prefab(TrophyPrefab);
		menu.m_SummaryMenuFadeInDelay = 2f;
	}

	/// <summary>A particle effect that plays once: on awake, or when the game's code plays it.</summary>
	static GameObject Effect(string name, bool playOnAwake = false)
	{
		GameObject e = Obj(name, null, typeof(ParticleSystem));
		e.GetComponent<ParticleSystem>().loop = false;
		e.GetComponent<ParticleSystem>().playOnAwake = playOnAwake;
		return e;
	}

	/// <summary>The goal bar: its title and, for a level with a bonus design goal, the bonus goal.</summary>
	static GameObject GoalMenuPrefab()
	{
		GameObject g = GuiObj("goalMenu", typeof(GuiResponsive), typeof(GoalMenu));
		GameObject t = GuiObj("goal", typeof(GuiBehavior));
		t.transform.SetParent(g.transform, false);
		Label("label", t.transform);
		g.GetComponent<GoalMenu>().m_GoalBonusPrefab = Engine.Prefab(GoalBonusPrefab);
		return g;
	}

	/// <summary>The bonus goal under the goal bar, its frame fitted to its text.</summary>
	static GameObject GoalBonusPrefab()
	{
		GameObject b = GuiObj("bonusGoal", typeof(GuiBehavior), typeof(GuiResizable));
		GuiResponsive r = b.AddComponent<GuiResponsive>();
		r.m_Anchor = GuiResponsive.GuiAnchor.UpperLeft;
		r.m_Offset = new Vector2(0, -80);
		Box(b, 300, 50);
		foreach (string part in new[] { "backgroundW", "background", "backgroundE" })
		{
			GameObject p = GuiObj(part, typeof(GuiBehavior));
			p.transform.SetParent(b.transform, false);
			if (part == "backgroundW")
			{
				GameObject dot = GuiObj("dot", typeof(GuiBehavior));
				dot.transform.SetParent(p.transform, false);
			}
		}
		Label("label", b.transform);
		b.AddComponent<GoalBonus>();
		return b;
	}

	/// <summary>The finish button, placed in the level beside the Van.</summary>
	static GameObject FinishButtonPrefab()
	{
		GameObject f = Obj("finishButtonRoot", null);
		GameObject b = Obj("finishButton", f.transform, new Vector3(0, 0, -1), typeof(GuiBehavior));
		Sprite(b, 120, 120);
		Box(b, 120, 120);
		return f;
	}

	static GameObject TrophyPrefab()
	{
		GameObject t = GuiObj("trophy", typeof(GuiResponsive));
		t.GetComponent<GuiResponsive>().m_Anchor = GuiResponsive.GuiAnchor.UpperCenter;
		t.GetComponent<GuiResponsive>().m_Offset = new Vector2(0, -150);
		Label("trophyText", t.transform);
		t.AddComponent<IngameTrophy>();
		return t;
	}

	/// <summary>The summary: title, medal and ribbon, the six counted lines, the texts, and the buttons.</summary>
	static GameObject SummaryMenuPrefab()
	{
		GameObject root = Obj("summaryMenu", null, new Vector3(0, 0, -4));
		Layer(root, "Gui");
		Sprite(root, 900, 760);
		Transform t = root.transform;
		Label("summarySuccessText", t).transform.localPosition = new Vector3(0, 330, -0.5f);
		Sprite(Obj("summaryAward", t, new Vector3(-330, 200, -0.5f)), 160, 160).sprite = Blank("summaryAwardGold", 160, 160);
		Sprite(Obj("summaryRibbon", t, new Vector3(-330, 90, -0.5f)), 200, 50);
		Label("summaryTypeText", t).transform.localPosition = new Vector3(-330, 40, -0.5f);
		string[] lines = { "summaryTime", "summaryReward1", "summaryReward2", "summaryReward3", "summaryRewardTotal", "summaryRewardFunds" };
		for (int i = 0; i < lines.Length; i++)
		{
			GameObject line = Obj(lines[i], t, new Vector3(120, 240 - 70 * i, -0.5f), typeof(SummaryReward));
			Sprite(line, 520, 60);
			Label("text", line.transform).transform.localPosition = new Vector3(-120, 0, -0.1f);
			Label("value", line.transform).transform.localPosition = new Vector3(180, 0, -0.1f);
		}
		Label("summaryBravoText", t).transform.localPosition = new Vector3(0, -200, -0.5f);
		Sprite(Obj("summaryOrnamentLeft", t, new Vector3(-400, -300, -0.5f)), 60, 60);
		Sprite(Obj("summaryOrnamentRight", t, new Vector3(400, -300, -0.5f)), 60, 60);
		Button("summaryRestartButton", t, -160, -300, polygon: true);
		Button("summaryContinueButton", t, 160, -300, polygon: true);
		Layer(root, "Gui");

		SummaryMenu s = root.AddComponent<SummaryMenu>();
		s.m_TimeBonus = 5;
		s.m_ResBonus = 10;
		s.m_SummaryBlendTime = 0.5f;
		s.m_ComponentsBlendTime = 0.3f;
		s.m_LevelScoreCounterSpeed = 1000;
		s.m_TimeBonusCounterSpeed = 300;
		s.m_ResBonusCounterSpeed = 300;
		s.m_TotalScoreCounterSpeed = 2000;
		s.m_TotalFundsCounterSpeed = 300;
		s.m_Awards = new[] { Blank("summaryAwardSilver", 160, 160), Blank("summaryAwardBronze", 160, 160) };
		s.m_SummaryRewardEffectPrefab = Engine.Prefab(() => Effect("summaryRewardEffect"));
		s.m_SummaryLineEffectPrefab = Engine.Prefab(() => Effect("summaryLineEffect"));
		return root;
	}

	/// <summary>The pause menu: its buttons in a column (moved up while the unlock button shows), the
	/// unlock and sign-in service buttons, a full-screen background behind them, and its dialogs.</summary>
	static GameObject PauseMenuPrefab()
	{
		GameObject root = Dialog("pauseMenu", 0, null);
		Sprite(root, 500, 700);
		Transform t = root.transform;
		string[] column = { "pauseButtonResume", "pauseButtonRestart", "pauseButtonSettings", "pauseButtonMap", "pauseButtonMainMenu" };
		for (int i = 0; i < column.Length; i++) Button(column[i], t, 0, 160 - 90 * i);
		Button("pauseUnlockNowButton", t, 0, 0);
		Button("pauseGameCenterButton", t, -120, -320, 100, 80, false);
		Button("pauseGameCircleButton", t, -120, -320, 100, 80, false);
		Button("pauseGoogleAchievementsButton", t, -120, -320, 100, 80, false);
		Button("pauseGoogleLeaderboardsButton", t, 120, -320, 100, 80, false);

		PauseMenu p = root.AddComponent<PauseMenu>();
		p.m_InitPosition = Vector2.zero;
		p.m_UnlockButtonPos = new Vector2(0, -230);
		p.m_ChangedOffsetY = 40;
		p.m_ConfirmMenuPrefab = Engine.Prefab(ConfirmMenuPrefab);
		p.m_SettingsMenuPrefab = Engine.Prefab(SettingsMenuPrefab);
		return root;
	}
}
