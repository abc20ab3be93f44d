// The components that no other scene builder holds: the main menu's managers (QA tools, resolution,
// guide), the boot scene with the expansion file check, the achievements test tool, and a samples
// scene for the label, particle and iTween sample components. play/ starts from the boot, tool or
// samples scene when its second argument names it.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	static void RegisterExtras()
	{
		Engine.RegisterScene("boot", BootScene);
		Engine.RegisterScene("achievementsTestTool", AchievementsTestToolScene);
		Engine.RegisterScene("samples", SamplesScene);
	}

	/// <summary>The main menu's managers: the QA overlay with its screenshot key, the resolutions that
	/// the settings menu offers, and the guide texts.</summary>
	static void MainMenuExtras()
	{
		Obj("QAToolsManager", null, typeof(QAToolsManager));
		Obj("ResolutionManager", null, typeof(ResolutionManager));
		Obj("GuideManager", null, typeof(GuideManager));
	}

	/// <summary>The first scene on Android: checks for the expansion file, then goes on.</summary>
	static void BootScene()
	{
		Camera("Main Camera", "MainCamera", Screen.height / 2f, 0);
		Obj("OBBDownloader", null, typeof(OBBDownloader));
	}

	/// <summary>A UnityEngine.UI button with a text child for each trophy of the balance table.</summary>
	static void AchievementsTestToolScene()
	{
		Obj("SaveManager", null, typeof(SaveManager));
		Camera("Main Camera", "MainCamera", Screen.height / 2f, 0);
		GameObject root = Obj("achievementsTestTool", null);
		int count = Singleton<BalanceManager>.Instance.Trophy.Count;
		for (int i = 0; i < count; i++)
		{
			GameObject button = Obj("trophyButton" + (i + 1), root.transform, new Vector3(-480 + 240 * (i % 5), 360 - 40 * (i / 5), 0), typeof(UnityEngine.UI.Button));
			Obj("Text", button.transform, typeof(UnityEngine.UI.Text));
		}
		root.AddComponent<AchievementsTestTool>();
	}

	/// <summary>The iTween samples, a styled label with its shadow, and particles that follow the frame rate.</summary>
	static void SamplesScene()
	{
		Camera("Main Camera", "MainCamera", 5, 0);
		Sprite(Obj("moveSample", null, new Vector3(-3, 0, 0), typeof(MoveSample)), 1, 1);
		Sprite(Obj("rotateSample", null, new Vector3(3, 0, 0), typeof(RotateSample)), 1, 1);
		Obj("sampleInfo", null, typeof(SampleInfo));

		TMPro.TextMeshPro label = Label("sampleLabel", null, "iTween samples");
		label.transform.position = new Vector3(0, 3, 0);
		TextMesh text = label.gameObject.AddComponent<TextMesh>();
		text.text = label.text;
		text.fontSize = 48;
		FontConfigurator font = label.gameObject.AddComponent<FontConfigurator>();
		font.m_GeneralProperty = new FontConfigurator.GeneralProperty { Color = new Color(1f, 0.8f, 0.2f, 1f), FontSize = 48, UnderlayColor = Color.black, UnderlayDilate = 0.3f, Offset = new Vector2(0, 0.1f) };
		font.m_LanguageProperties = new FontConfigurator.Property[] {
			new FontConfigurator.Property { Language = SystemLanguage.English, FontSize = 44, Offset = new Vector2(0, 0.1f) },
			new FontConfigurator.Property { Language = SystemLanguage.German, FontSize = 36, Color = Color.white } };
		LabelSimpleShadow shadow = label.gameObject.AddComponent<LabelSimpleShadow>();
		shadow.m_LabelPrefab = Engine.Prefab(() => Obj("labelShadow", null, typeof(MeshRenderer), typeof(TextMesh))).GetComponent<TextMesh>();
		shadow.m_OffsetX = 0.05f;
		shadow.m_OffsetY = -0.05f;
		shadow.m_ShadowColor = new Color(0f, 0f, 0f, 0.6f);

		Obj("sampleParticles", null, new Vector3(0, -3, 0), typeof(ParticleSystem), typeof(ParticleToggle)).GetComponent<ParticleSystem>().playOnAwake = false;
	}
}
