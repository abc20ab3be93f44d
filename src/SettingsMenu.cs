using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// The settings of the current profile: music, sound and voice on/off and volume, tutorials and
/// progress bars, and (standalone) the best fullscreen resolution. Hidden means its GameObject is
/// inactive. Closing saves the settings and gives input back to the main or pause menu.
/// Expects, under the object holding this behaviour (found by name; any may be left out):
///   settingsTitle          - TextMeshPro (lang "settingsTitle")
///   settingsMusic, settingsSound, settingsVoice, settingsTutorials, settingsProgressBars
///                          - GuiBehavior + Collider2D, TextMeshPro in children: toggles, labelled
///                            lang "<name>" + ": " + lang "settingsOn"/"settingsOff"
///   settingsMusicDown/Up, settingsSoundDown/Up, settingsVoiceDown/Up
///                          - GuiBehavior + Collider2D: volume steps of 10%, the volume is shown
///                            in the toggle's label
///   settingsResolution     - GuiBehavior + Collider2D, TextMeshPro in children (lang
///                            "settingsResolution" + ": " + the resolutions offered):
///                            ResolutionManager.SetNewResolution()
///   settingsClose          - GuiBehavior + Collider2D, TextMeshPro in children (lang "settingsClose")
///   background             - optional, Renderer + Collider2D behind the menu
/// </summary>
public class SettingsMenu : MonoBehaviour
{
	const float VOLUME_STEP = 0.1f;

	static List<Resolution> s_ResolutionList = new List<Resolution>();

	/// <summary>
	/// The resolutions ResolutionManager offers.
	/// </summary>
	public static List<Resolution> ResolutionList
	{
		get { return s_ResolutionList; }
		set { s_ResolutionList = value; }
	}

	MainMenu m_MainMenu;
	PauseMenu m_PauseMenu;
	bool m_Visible = false;
	Dictionary<string, TextMeshPro> m_Labels = new Dictionary<string, TextMeshPro>();

	public MainMenu MainMenu
	{
		get { return m_MainMenu; }
		set { m_MainMenu = value; }
	}

	public PauseMenu PauseMenu
	{
		get { return m_PauseMenu; }
		set { m_PauseMenu = value; }
	}

	public bool Visible
	{
		get { return m_Visible && gameObject.activeSelf; }
	}

	void Awake()
	{
		LangManager lm = Singleton<LangManager>.Instance;
		foreach (Transform t in transform)
		{
			GuiBehavior button = t.GetComponentInChildren<GuiBehavior>();
			TextMeshPro label = t.GetComponentInChildren<TextMeshPro>();
			string name = t.name;
			switch (name)
			{
			case "settingsTitle":
			case "settingsClose":
				if (label != null)
				{
					label.text = lm.GetText(name);
				}
				break;
			case "settingsResolution":
			case "settingsMusic":
			case "settingsSound":
			case "settingsVoice":
			case "settingsTutorials":
			case "settingsProgressBars":
				if (label != null)
				{
					m_Labels[name] = label;
				}
				break;
			}

			if (button != null)
			{
				button.OnMouseClick = delegate(GuiBehavior g) {
					OnButtonClicked(name);
				};
			}
		}

		// Hidden until shown; the object itself is switched off in Start, after the menus that
		// instantiate this have found it.
		showComponents(false);
	}

	void Start()
	{
		if (!m_Visible)
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		// The main and pause menus leave Escape to this menu while it is open.
		if (m_Visible && Input.GetKeyUp(KeyCode.Escape))
		{
			hide();
		}
	}

	public void show()
	{
		m_Visible = true;
		gameObject.SetActive(true);
		showComponents(true);
		UpdateLabels();
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	/// <summary>
	/// Saves the settings, closes, and tells the menu below.
	/// </summary>
	public void hide()
	{
		SaveManager sm = Singleton<SaveManager>.Instance;
		if (sm.ProfileData != null)
		{
			sm.SaveSettings();
		}

		showComponents(false);
		m_Visible = false;
		gameObject.SetActive(false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);

		if (m_MainMenu != null)
		{
			m_MainMenu.OnSettingsChanged();
		}
		if (m_PauseMenu != null)
		{
			m_PauseMenu.OnSettingsChanged();
		}
	}

	void OnButtonClicked(string name)
	{
		SaveManager sm = Singleton<SaveManager>.Instance;
		if (name == "settingsClose")
		{
			hide();
			return;
		}
		if (name == "settingsResolution")
		{
			Singleton<ResolutionManager>.Instance.SetNewResolution();
			return;
		}
		if (sm.ProfileData == null)
		{
			return;
		}

		switch (name)
		{
		case "settingsMusic":
			sm.MuteMusic(!sm.IsMuteMusic);
			break;
		case "settingsSound":
			sm.MuteSound(!sm.IsMuteFX);
			break;
		case "settingsVoice":
			sm.MuteVO(!sm.IsMuteVO);
			break;
		case "settingsTutorials":
			sm.ToggleTutorials(!sm.AreTutorialsOn);
			break;
		case "settingsProgressBars":
			sm.ToggleProgressBars(!sm.ProfileData.ProgressBars);
			break;
		case "settingsMusicDown":
			sm.ChangeMusicVolume(Step(sm.MusicVolume, -VOLUME_STEP));
			break;
		case "settingsMusicUp":
			sm.ChangeMusicVolume(Step(sm.MusicVolume, VOLUME_STEP));
			break;
		case "settingsSoundDown":
			sm.ChangeSoundVolume(Step(sm.FXVolume, -VOLUME_STEP));
			break;
		case "settingsSoundUp":
			sm.ChangeSoundVolume(Step(sm.FXVolume, VOLUME_STEP));
			break;
		case "settingsVoiceDown":
			sm.ChangeVOVolume(Step(sm.VoVolume, -VOLUME_STEP));
			break;
		case "settingsVoiceUp":
			sm.ChangeVOVolume(Step(sm.VoVolume, VOLUME_STEP));
			break;
		}
		UpdateLabels();
	}

	static float Step(float value, float step)
	{
		// Rounded to whole steps so repeated steps do not drift.
		return Mathf.Clamp01(Mathf.Round((value + step) * 10f) / 10f);
	}

	void UpdateLabels()
	{
		SaveManager sm = Singleton<SaveManager>.Instance;
		SetToggleLabel("settingsMusic", !sm.IsMuteMusic, sm.MusicVolume);
		SetToggleLabel("settingsSound", !sm.IsMuteFX, sm.FXVolume);
		SetToggleLabel("settingsVoice", !sm.IsMuteVO, sm.VoVolume);
		SetToggleLabel("settingsTutorials", sm.AreTutorialsOn, -1f);
		SetToggleLabel("settingsProgressBars", sm.ProfileData != null && sm.ProfileData.ProgressBars, -1f);

		TextMeshPro resolution;
		if (m_Labels.TryGetValue("settingsResolution", out resolution))
		{
			List<string> sizes = new List<string>();
			foreach (Resolution r in s_ResolutionList)
			{
				sizes.Add(r.width + "x" + r.height);
			}
			resolution.text = Singleton<LangManager>.Instance.GetText("settingsResolution") + ": " + string.Join(", ", sizes.ToArray());
		}
	}

	void SetToggleLabel(string name, bool on, float volume)
	{
		TextMeshPro label;
		if (!m_Labels.TryGetValue(name, out label))
		{
			return;
		}
		LangManager lm = Singleton<LangManager>.Instance;
		string text = lm.GetText(name) + ": " + lm.GetText(on ? "settingsOn" : "settingsOff");
		if (volume >= 0f)
		{
			text += " " + Mathf.RoundToInt(volume * 100f) + "%";
		}
		label.text = text;
	}

	void showComponents(bool isTrue)
	{
		Utils.SetInteractive(gameObject, isTrue);
	}
}
