using UnityEngine;
using TMPro;

/// <summary>
/// The list of profiles (LocalPlayerPrefs.PlayerName1..PlayerCount): a tap on a name marks it,
/// Select makes the marked profile current and closes the list, New opens PlayerCreateMenu, and
/// the delete button beside a name removes that profile after a ConfirmMenu question.
/// Expects, under the prefab root holding this behaviour (found by name):
///   playerListTitle     - TextMeshPro (lang "playerListTitle")
///   playerSlot1..5      - GuiBehavior + Collider2D, TextMeshPro in children (the name)
///   playerDelete1..5    - GuiBehavior + Collider2D (+ optional TextMeshPro, lang "playerListDelete")
///   playerNewButton     - GuiBehavior + Collider2D, TextMeshPro in children (lang "playerListNew")
///   playerSelectButton  - GuiBehavior + Collider2D, TextMeshPro in children (lang "playerListSelect")
///   background          - optional, Renderer + Collider2D behind the list
/// </summary>
public class PlayerList : MonoBehaviour
{
	const int MAX_PLAYERS = 5;
	static readonly Color SELECTED_COLOR = new Color(1f, 1f, 0.4f, 1f);

	MainMenu m_MainMenu;
	PlayerCreateMenu m_PlayerCreateMenu;
	ConfirmMenu m_ConfirmMenu;

	GuiBehavior[] m_Slots = new GuiBehavior[MAX_PLAYERS];
	GuiBehavior[] m_DeleteButtons = new GuiBehavior[MAX_PLAYERS];
	GuiBehavior m_NewButton;
	GuiBehavior m_SelectButton;
	string m_Selected;
	bool m_Visible = false;

	public MainMenu MainMenu
	{
		get { return m_MainMenu; }
		set { m_MainMenu = value; }
	}

	public PlayerCreateMenu PlayerCreateMenu
	{
		get { return m_PlayerCreateMenu; }
		set { m_PlayerCreateMenu = value; }
	}

	public ConfirmMenu ConfirmMenu
	{
		get { return m_ConfirmMenu; }
		set { m_ConfirmMenu = value; }
	}

	public bool Visible
	{
		get { return m_Visible; }
	}

	void Awake()
	{
		LangManager lm = Singleton<LangManager>.Instance;
		foreach (Transform t in transform)
		{
			if (t.name == "playerListTitle")
			{
				SetLabel(t, lm.GetText("playerListTitle"));
			}
			else if (t.name == "playerNewButton")
			{
				m_NewButton = t.GetComponentInChildren<GuiBehavior>();
				SetLabel(t, lm.GetText("playerListNew"));
			}
			else if (t.name == "playerSelectButton")
			{
				m_SelectButton = t.GetComponentInChildren<GuiBehavior>();
				SetLabel(t, lm.GetText("playerListSelect"));
			}
			else if (t.name.StartsWith("playerSlot"))
			{
				int i = Utils.ToInt(t.name.Substring("playerSlot".Length), 0) - 1;
				if (i >= 0 && i < MAX_PLAYERS)
				{
					m_Slots[i] = t.GetComponentInChildren<GuiBehavior>();
				}
			}
			else if (t.name.StartsWith("playerDelete"))
			{
				int i = Utils.ToInt(t.name.Substring("playerDelete".Length), 0) - 1;
				if (i >= 0 && i < MAX_PLAYERS)
				{
					m_DeleteButtons[i] = t.GetComponentInChildren<GuiBehavior>();
					SetLabel(t, lm.GetText("playerListDelete"));
				}
			}
		}

		for (int i = 0; i < MAX_PLAYERS; i++)
		{
			int slot = i;
			if (m_Slots[i] != null)
			{
				m_Slots[i].OnMouseClick = delegate(GuiBehavior g) {
					OnSlotClicked(slot);
				};
			}
			if (m_DeleteButtons[i] != null)
			{
				m_DeleteButtons[i].OnMouseClick = delegate(GuiBehavior g) {
					OnDeleteClicked(slot);
				};
			}
		}
		if (m_NewButton != null)
		{
			m_NewButton.OnMouseClick = delegate(GuiBehavior g) {
				OnNewClicked();
			};
		}
		if (m_SelectButton != null)
		{
			m_SelectButton.OnMouseClick = delegate(GuiBehavior g) {
				SelectButtonAction();
			};
		}

		showComponents(false);
	}

	public void show()
	{
		m_Selected = Singleton<SaveManager>.Instance.CurrentPlayer;
		showComponents(true);
		Refresh();
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	public void hide()
	{
		showComponents(false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
	}

	/// <summary>
	/// Makes the marked profile current and closes the list (also Escape).
	/// </summary>
	public void SelectButtonAction()
	{
		SaveManager sm = Singleton<SaveManager>.Instance;
		hide();
		if (!string.IsNullOrEmpty(m_Selected) && IndexOf(m_Selected) >= 0 && m_Selected != sm.CurrentPlayer)
		{
			sm.CurrentPlayer = m_Selected;
		}
		if (m_MainMenu != null)
		{
			m_MainMenu.OnPlayerProfileSelected();
		}
	}

	void OnSlotClicked(int slot)
	{
		string[] names = Names();
		if (slot < names.Length)
		{
			m_Selected = names[slot];
			Refresh();
		}
	}

	void OnNewClicked()
	{
		if (Names().Length >= MAX_PLAYERS || m_PlayerCreateMenu == null)
		{
			return;
		}
		hide();
		m_PlayerCreateMenu.show();
	}

	void OnDeleteClicked(int slot)
	{
		string[] names = Names();
		if (slot >= names.Length || m_ConfirmMenu == null)
		{
			return;
		}
		string name = names[slot];
		string text = Singleton<LangManager>.Instance.GetTextWithNewLines("playerListDeleteConfirm").Replace("[PLAYERNAME]", name);

		GuiBehavior.MouseDelegate yes = delegate(GuiBehavior g) {
			m_ConfirmMenu.hide();
			DeletePlayer(name);
		};
		GuiBehavior.MouseDelegate no = delegate(GuiBehavior g) {
			enableColliders(true);
		};
		m_ConfirmMenu.setConfirmMenu(text, yes, no);
		m_ConfirmMenu.show();
		// The list does not take taps while the question is open.
		enableColliders(false);
	}

	void DeletePlayer(string name)
	{
		SaveManager sm = Singleton<SaveManager>.Instance;
		bool wasCurrent = name == sm.CurrentPlayer;
		sm.RemovePlayer(name);
		Singleton<GameStateManager>.Instance.Delete(name);

		string[] names = Names();
		if (names.Length == 0)
		{
			// No profile left: the main menu opens the first-time profile creation.
			m_Selected = null;
			hide();
			if (m_MainMenu != null)
			{
				m_MainMenu.OnPlayerProfileSelected();
			}
			return;
		}

		if (wasCurrent)
		{
			sm.CurrentPlayer = names[0];
		}
		if (m_Selected == name)
		{
			m_Selected = sm.CurrentPlayer;
		}
		enableColliders(true);
		Refresh();
	}

	/// <summary>
	/// Fills the slots with the names; empty slots and their delete buttons are hidden.
	/// </summary>
	void Refresh()
	{
		string[] names = Names();
		for (int i = 0; i < MAX_PLAYERS; i++)
		{
			bool used = i < names.Length;
			if (m_Slots[i] != null)
			{
				Utils.SetInteractive(m_Slots[i].gameObject, used);
				TextMeshPro label = m_Slots[i].TMProLabel;
				if (label != null)
				{
					label.text = used ? names[i] : string.Empty;
					label.color = used && names[i] == m_Selected ? SELECTED_COLOR : Color.white;
				}
			}
			if (m_DeleteButtons[i] != null)
			{
				Utils.SetInteractive(m_DeleteButtons[i].gameObject, used);
			}
		}
		if (m_NewButton != null)
		{
			m_NewButton.Clickable = names.Length < MAX_PLAYERS;
		}
	}

	string[] Names()
	{
		LocalPlayerPrefs prefs = Singleton<SaveManager>.Instance.LocalPlayerPrefs;
		string[] all = { prefs.PlayerName1, prefs.PlayerName2, prefs.PlayerName3, prefs.PlayerName4, prefs.PlayerName5 };
		int count = Mathf.Clamp(prefs.PlayerCount, 0, MAX_PLAYERS);
		string[] names = new string[count];
		System.Array.Copy(all, names, count);
		return names;
	}

	int IndexOf(string name)
	{
		return System.Array.IndexOf(Names(), name);
	}

	static void SetLabel(Transform t, string text)
	{
		TextMeshPro label = t.GetComponentInChildren<TextMeshPro>();
		if (label != null)
		{
			label.text = text;
		}
	}

	void enableColliders(bool isTrue)
	{
		if (!isTrue)
		{
			foreach (Collider2D c in GetComponentsInChildren<Collider2D>(true))
			{
				c.enabled = false;
			}
			return;
		}
		// Back on: the background and buttons, then the slots as the names allow.
		foreach (Collider2D c in GetComponentsInChildren<Collider2D>(true))
		{
			c.enabled = true;
		}
		Refresh();
	}

	void showComponents(bool isTrue)
	{
		Utils.SetInteractive(gameObject, isTrue);
		m_Visible = isTrue;
	}
}
