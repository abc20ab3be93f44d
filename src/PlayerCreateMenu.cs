using UnityEngine;
using TMPro;

/// <summary>
/// Creates a profile: the name is typed on the keyboard (Input.inputString; backspace deletes,
/// enter starts), Start adds the player and makes it current, Cancel goes back to the player list.
/// The first time (no profile yet) there is no Cancel: the main menu stays locked until a profile
/// exists. At most MAX_PLAYERS profiles.
/// Expects, under the object holding this behaviour (found by name):
///   createTitle         - TextMeshPro (lang "playerCreateTitle")
///   createName          - TextMeshPro, the typed name
///   createStartButton   - GuiBehavior + Collider2D, TextMeshPro in children (lang "playerCreateStart")
///   createCancelButton  - GuiBehavior + Collider2D, TextMeshPro in children (lang "playerCreateCancel")
///   background          - optional, Renderer + Collider2D behind the menu
/// </summary>
public class PlayerCreateMenu : MonoBehaviour
{
	public const int MAX_PLAYERS = 5;
	const int MAX_NAME_LENGTH = 16;

	MainMenu m_MainMenu;
	PlayerList m_PlayerList;

	TextMeshPro m_NameLabel;
	GuiBehavior m_StartButton;
	GuiBehavior m_CancelButton;
	string m_Name = string.Empty;
	bool m_Visible = false;
	bool m_FirstTime = false;

	public MainMenu MainMenu
	{
		get { return m_MainMenu; }
		set { m_MainMenu = value; }
	}

	public PlayerList PlayerList
	{
		get { return m_PlayerList; }
		set { m_PlayerList = value; }
	}

	public bool IsVisible
	{
		get { return m_Visible; }
	}

	public GuiBehavior CancelButton
	{
		get { return m_CancelButton; }
	}

	void Awake()
	{
		LangManager lm = Singleton<LangManager>.Instance;
		foreach (Transform t in transform)
		{
			switch (t.name)
			{
			case "createTitle":
				t.GetComponentInChildren<TextMeshPro>().text = lm.GetText("playerCreateTitle");
				break;
			case "createName":
				m_NameLabel = t.GetComponentInChildren<TextMeshPro>();
				break;
			case "createStartButton":
				m_StartButton = t.GetComponentInChildren<GuiBehavior>();
				SetLabel(t, lm.GetText("playerCreateStart"));
				break;
			case "createCancelButton":
				m_CancelButton = t.GetComponentInChildren<GuiBehavior>();
				SetLabel(t, lm.GetText("playerCreateCancel"));
				break;
			}
		}

		m_StartButton.OnMouseClick = delegate(GuiBehavior g) {
			OnStartButtonClicked();
		};
		m_CancelButton.OnMouseClick = delegate(GuiBehavior g) {
			OnCancelButtonClicked();
		};

		showComponents(false);
	}

	void Update()
	{
		if (!m_Visible)
		{
			return;
		}

		string typed = Input.inputString;
		if (!string.IsNullOrEmpty(typed))
		{
			foreach (char c in typed)
			{
				if (c == '\b')
				{
					if (m_Name.Length > 0)
					{
						m_Name = m_Name.Substring(0, m_Name.Length - 1);
					}
				}
				else if (c == '\n' || c == '\r')
				{
					OnStartButtonClicked();
					return;
				}
				else if (!char.IsControl(c) && m_Name.Length < MAX_NAME_LENGTH)
				{
					m_Name += c;
				}
			}
			UpdateNameLabel();
		}
		else if (Input.GetKeyDown(KeyCode.Backspace))
		{
			if (m_Name.Length > 0)
			{
				m_Name = m_Name.Substring(0, m_Name.Length - 1);
				UpdateNameLabel();
			}
		}
		else if (Input.GetKeyDown(KeyCode.Return))
		{
			OnStartButtonClicked();
		}
	}

	/// <summary>
	/// Opens the menu with no way back: there is no profile yet.
	/// </summary>
	public void showFirstTime()
	{
		m_FirstTime = true;
		Open();
	}

	/// <summary>
	/// Opens the menu from the player list, with Cancel back to it.
	/// </summary>
	public void show()
	{
		m_FirstTime = false;
		Open();
	}

	public void hide()
	{
		showComponents(false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
	}

	public void OnCancelButtonClicked()
	{
		if (m_FirstTime)
		{
			return;
		}
		hide();
		if (m_PlayerList != null)
		{
			m_PlayerList.show();
		}
		else if (m_MainMenu != null)
		{
			m_MainMenu.OnSettingsChanged();
		}
	}

	/// <summary>
	/// Escape while Cancel is not offered (first profile): it acts as Start, so the menu only closes
	/// once a profile exists.
	/// </summary>
	public void OnStartEscapeClicked()
	{
		OnStartButtonClicked();
	}

	void Open()
	{
		m_Name = string.Empty;
		UpdateNameLabel();
		showComponents(true);
		Utils.SetInteractive(m_CancelButton.gameObject, !m_FirstTime);
		m_CancelButton.Clickable = !m_FirstTime;
		m_StartButton.Clickable = true;
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	void OnStartButtonClicked()
	{
		string name = m_Name.Trim();
		if (name.Length == 0)
		{
			return;
		}

		SaveManager sm = Singleton<SaveManager>.Instance;
		LocalPlayerPrefs prefs = sm.LocalPlayerPrefs;
		string[] names = { prefs.PlayerName1, prefs.PlayerName2, prefs.PlayerName3, prefs.PlayerName4, prefs.PlayerName5 };
		int count = Mathf.Clamp(prefs.PlayerCount, 0, MAX_PLAYERS);
		for (int i = 0; i < count; i++)
		{
			if (names[i] != null && string.Compare(names[i], name, System.StringComparison.OrdinalIgnoreCase) == 0)
			{
				if (m_MainMenu != null)
				{
					m_MainMenu.OnSameProfileName();
				}
				return;
			}
		}
		if (count >= MAX_PLAYERS)
		{
			return;
		}

		sm.AddPlayer(name);
		sm.CurrentPlayer = name;

		m_FirstTime = false;
		hide();
		if (m_MainMenu != null)
		{
			m_MainMenu.OnPlayerProfileSelected();
		}
	}

	void UpdateNameLabel()
	{
		if (m_NameLabel != null)
		{
			m_NameLabel.text = m_Name + "_";
		}
	}

	static void SetLabel(Transform t, string text)
	{
		TextMeshPro label = t.GetComponentInChildren<TextMeshPro>();
		if (label != null)
		{
			label.text = text;
		}
	}

	void showComponents(bool isTrue)
	{
		Utils.SetInteractive(gameObject, isTrue);
		m_Visible = isTrue;
	}
}
