// The paywall scene: where a person buys the full game (unlockNow) or restores a purchase.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>One camera in pixels (Camera.main, with the promo helper and the input raycast); the Paywall
	/// root with the children its Awake wires by name, the "Logo" its Start finds, the restore button
	/// and the loading indicator.</summary>
	static void PaywallScene()
	{
		Camera main = Camera("Main Camera", "MainCamera", Screen.height / 2f, 0);
		main.gameObject.AddComponent<SortedRaycast>();

		GameObject root = Obj("paywall", null);
		Box(root, Screen.width, Screen.height).enabled = false;

		Sprite(Obj("Logo", root.transform, new Vector3(0, 0, 10)), Screen.width, Screen.height);
		Sprite(Obj("logo", root.transform, new Vector3(0, 250, 0)), 400, 150);

		GameObject gallery = Obj("descriptionGallery", root.transform, new Vector3(0, 40, 0));
		Transform[] labels = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			TMPro.TextMeshPro label = Label("label" + (i + 1), gallery.transform);
			label.gameObject.AddComponent<FadingGalleryElement>();
			labels[i] = label.transform;
		}
		FadingGallery fading = gallery.AddComponent<FadingGallery>();
		fading.m_FadingElements = labels;
		fading.m_FadeInTime = 0.5f;
		fading.m_FadeOutTime = 0.5f;
		fading.m_WaitTime = 3f;

		GameObject unlock = Obj("unlockNow", root.transform, new Vector3(0, -180, 0), typeof(GuiBehavior));
		Sprite(unlock, 300, 90);
		Box(unlock, 300, 90);
		Label("label", unlock.transform);

		GameObject exit = Obj("exit", root.transform, typeof(GuiBehavior));
		Sprite(exit, 80, 80);
		Box(exit, 80, 80);
		GuiResponsive exitPlace = exit.AddComponent<GuiResponsive>();
		exitPlace.m_Anchor = GuiResponsive.GuiAnchor.UpperRight;
		exitPlace.m_Offset = new Vector2(-60, -60);

		GameObject paid = Obj("alreadyPaid", root.transform, new Vector3(0, -300, 0));
		paid.SetActive(false);
		Box(paid, 360, 50);
		PaywallAlreadyPaidButton paidButton = paid.AddComponent<PaywallAlreadyPaidButton>();
		paidButton.m_Label = Label("label", paid.transform);
		paidButton.m_MouseOverColor = new Color32(255, 255, 160, 255);
		paidButton.m_PushColor = new Color32(200, 200, 120, 255);
		paid.SetActive(true);

		GameObject loading = Obj("LoadingIndicator", root.transform, new Vector3(0, 0, -1), typeof(PaywallLoadingIndicator));
		Sprite(Obj("spinner", loading.transform), 64, 64);

		Paywall paywall = root.AddComponent<Paywall>();
		paidButton.m_Paywall = paywall;

		main.gameObject.AddComponent<SparkPromoCameraHelper>();
	}
}
