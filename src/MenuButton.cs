using UnityEngine;

public class MenuButton:GuiBehavior
{
	public Object m_PauseMenuPrefab;
	PauseMenu m_PauseMenu;
	SettingsMenu m_SettingsMenu;

	//
	// getter for the pause menu object
	//
	public PauseMenu PauseMenu
	{
		get
		{
			return m_PauseMenu;
		}
	}

	//
	// getter and setter for activation of button
	//
	public bool Activate
	{
		get
		{
			return Clickable;
		}
		set
		{
			Clickable = value;
		}
	}

	//
	// setter for disabled frame
	//
	public int SetFrameDisabled
	{
		set
		{
			FrameDisabled = value;
		}
	}

	//
	// unity functions below:
	//

	public override void Awake()
	{
		base.Awake();

		if(m_PauseMenuPrefab != null)
		{
			m_PauseMenu = (Instantiate(m_PauseMenuPrefab) as GameObject).GetComponentInChildren<PauseMenu>();
		}
		gameObject.GetComponentInChildren<TMPro.TextMeshPro>().text = Singleton<LangManager>.Instance.GetText("ingameMenuButtonMenu");

		// This needs m_PauseMenuPrefab to be set; without it m_PauseMenu is null here.
		m_PauseMenu.MenuButton = this;
		m_SettingsMenu = m_PauseMenu.SettingsMenu;

		OnMouseClick = (ob) => action();

		// The button starts disabled.
		Clickable = false;
	}

	public void OnApplicationPause(bool paused)
	{
		if(paused && !IngameMenu.Instance.IsDialogueMenuActive)
		{
			// Once the level is finished, pause works only after the summary is done.
			if(!GameWorld.Instance.IsLevelFinished || IngameMenu.Instance.SummaryFinished)
			{
				Debug.Log("Paused");
				action();
			}
		}
		else if(!paused)
		{
			Debug.Log("Unpaused");
			// On resume only the settings menu is closed; the pause menu stays open.
			if(m_SettingsMenu.gameObject.activeSelf)
			{
				m_SettingsMenu.hide();
			}
		}
	}

	//
	// shows the pause menu and disables the rest of the gui
	//
	public void action()
	{
		m_PauseMenu.show();
		if(m_SettingsMenu.gameObject.activeSelf)
		{
			m_SettingsMenu.hide();
		}

		// Stays disabled until other code turns it back on.
		SetFrameDisabled = 1;
		Activate = false;
	}
}
