// The paywall scene: where a person buys the full game (unlockNow) or restores a purchase.
using System;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	/// <summary>One camera in pixels (Camera.main, with the promo helper and the input raycast); the Paywall
	/// root with the children its Awake wires by name, the "Logo" its Start finds, the restore button,
	/// the loading indicator and two panels of screenshots.</summary>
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

		ScreenshotPanels(root.transform);

		Paywall paywall = root.AddComponent<Paywall>();
		paidButton.m_Paywall = paywall;

		main.gameObject.AddComponent<SparkPromoCameraHelper>();
	}

	const float ShotWidth = 300, ShotHeight = 200;

	/// <summary>Two panels of four blank screenshots, each with a dot per image below it: ScrollImagePanel
	/// (images image1..image4, each one image width right of the one before, in a chain under the
	/// first; dots dot0..dot3) and ScrollImagesPanel (picture1..picture4; dots slot0..slot3).</summary>
	static void ScreenshotPanels(Transform parent)
	{
		GameObject screenshots = Obj("screenshotPanel", parent, new Vector3(-420, 20, 0));
		Box(screenshots, ShotWidth, ShotHeight);
		Transform[] images = new Transform[4];
		Transform chain = screenshots.transform;
		for (int i = 0; i < 4; i++)
		{
			GameObject image = Obj("image" + (i + 1), chain);
			Sprite(image, ShotWidth, ShotHeight);
			images[i] = chain = image.transform;
		}
		ScrollImagePanel panel = screenshots.AddComponent<ScrollImagePanel>();
		panel.m_Images = images;
		panel.m_SlotButtons = Dots(screenshots.transform, "dot");
		panel.m_SwitchDelay = 4f;
		panel.m_SwitchSpeed = 0.5f;

		GameObject pictures = Obj("picturePanel", parent, new Vector3(420, 20, 0));
		Box(pictures, ShotWidth, ShotHeight);
		Transform[] shots = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			shots[i] = Obj("picture" + (i + 1), pictures.transform).transform;
			Sprite(shots[i].gameObject, ShotWidth, ShotHeight);
		}
		ScrollImagesPanel scroll = pictures.AddComponent<ScrollImagesPanel>();
		scroll.m_Images = shots;
		scroll.m_SlotButtons = Dots(pictures.transform, "slot");
	}

	/// <summary>Four dots (sprite frames off, on) in a row under a panel.</summary>
	static Transform[] Dots(Transform panel, string name)
	{
		Transform[] dots = new Transform[4];
		for (int i = 0; i < 4; i++)
		{
			GameObject dot = Obj(name + i, panel, new Vector3((i - 1.5f) * 24, -ShotHeight / 2 - 20, 0));
			Sprite(dot, 16, 16);
			dot.AddComponent<FrameAssist>().Frames = new Sprite[] { Blank("dotOff", 16, 16), Blank("dotOn", 16, 16) };
			dots[i] = dot.transform;
		}
		return dots;
	}
}
