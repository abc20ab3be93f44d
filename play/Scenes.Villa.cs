// The villa scene: the villa as the main menu shows it (upgrades, water, smoke, wedding decor and
// workers), the buy button copied onto each upgrade, the player's villa money, the wedding
// readiness bar and the villa's own buttons, with blank placeholder art.
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	static void VillaMenuScene()
	{
		MenuCamera();
		Villa(Vector3.zero);
		int gui = LayerMask.NameToLayer("Gui");

		GameObject summary = Obj("villaSummary", null, new Vector3(-500, 320, -1));
		summary.layer = gui;
		Sprite(summary, 240, 70);
		Label("villaPlayerMoney", summary.transform);
		summary.AddComponent<VillaSummary>();

		GameObject readiness = Obj("weddingReadiness", null, new Vector3(0, 320, -1));
		Sprite(Obj("progressBar", readiness.transform), 400, 30);
		Sprite(Obj("label", readiness.transform, new Vector3(0, 40, 0)), 300, 40);
		readiness.AddComponent<WeddingReadiness>();

		GameObject root = Obj("villaGui", null, new Vector3(0, 0, -2));
		root.layer = gui;
		Button("villaBackButton", root.transform, -520, -330);
		Label("villaPrice", root.transform).transform.localPosition = new Vector3(0, -330, 0);
		GameObject dialog = Button("villaDialog", root.transform, 0, 0, 600, 240, false);
		Label("villaDialogText", dialog.transform);
		VillaGui villaGui = root.AddComponent<VillaGui>();
		villaGui.m_BuyButtonPrefab = Engine.Prefab(() =>
		{
			GameObject b = Obj("VillaUpgradeBuyButton", null);
			b.layer = gui;
			Sprite(b, 60, 60);
			Box(b, 60, 60);
			b.AddComponent<FrameAssist>().Frames = Frames("villaBuy", 3, 60, 60);
			VillaUpgradeBuyButton buy = b.AddComponent<VillaUpgradeBuyButton>();
			buy.m_BuySprites = Frames("villaBuy", 3, 60, 60);
			buy.m_ChangeSprites = Frames("villaChange", 3, 60, 60);
			buy.m_ProblemSprites = Frames("villaProblem", 3, 60, 60);
			return b;
		});
	}
}
