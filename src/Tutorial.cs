using System;
using UnityEngine;

/// <summary>
/// Tutorial bubble: a text from the lang table shown at a point of the screen, closed with a tap.
/// In a level it shows the level's tutorial ("tut_&lt;levelId&gt;", when the lang table has one and
/// tutorials are on) once the first briefing is closed; that one comes first: it pauses the game
/// and blocks the level objects until it is closed. On the map LevelMenu shows it itself.
/// </summary>
public class Tutorial : MonoBehaviour
{
	public static Tutorial Instance = null;

	// Where the level's tutorial and the finish hint are shown.
	public Vector2 m_LevelTextPosition = new Vector2(0f, 0f);

	private TMPro.TextMeshPro m_Label;

	private bool m_Shown = false;
	private bool m_Blocking = false;
	private bool m_TapToClose = true;
	private bool m_TutorialFirst = false;
	private bool m_PausedGame = false;
	private int m_ShownFrame = -1;
	private Action m_OnClosed;

	// The level tutorial waits for the first briefing to open and close.
	private string m_LevelTextKey = null;
	private bool m_BriefingSeen = false;

	/// <summary>
	/// True while a tutorial text is on screen.
	/// </summary>
	public bool Shown
	{
		get { return m_Shown; }
	}

	/// <summary>
	/// True while the shown tutorial keeps the level objects locked.
	/// </summary>
	public bool IsBlocking
	{
		get { return m_Shown && m_Blocking; }
	}

	/// <summary>
	/// True while the level's tutorial is still to be shown or on screen: it, not the briefing,
	/// lets play begin.
	/// </summary>
	public bool TutorialFirst
	{
		get { return m_TutorialFirst; }
	}

	void Awake()
	{
		Instance = this;
		m_Label = GetComponentInChildren<TMPro.TextMeshPro>();
		ShowComponents(false);
	}

	void Start()
	{
		if (GameWorld.Instance == null || IngameMenu.Instance == null)
		{
			return;
		}

		if (!Singleton<SaveManager>.Instance.AreTutorialsOn)
		{
			return;
		}

		string key = "tut_" + Singleton<LevelManager>.Instance.LevelID;
		if (!string.IsNullOrEmpty(Singleton<LangManager>.Instance.GetTextOrNull(key)))
		{
			m_LevelTextKey = key;
			m_TutorialFirst = true;
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	void Update()
	{
		if (m_LevelTextKey != null && !m_Shown)
		{
			TryShowLevelTutorial();
		}

		// The tap that opened the tutorial does not close it.
		if (m_Shown && m_TapToClose && Time.frameCount != m_ShownFrame && Input.GetMouseButtonUp(0))
		{
			HideTutorial();
		}
	}

	/// <summary>
	/// Shows the text of textKey at position (GUI units), or beside pointTo when given. gravity
	/// ("N", "NE", "E", "SE", "S", "SW", "W", "NW" or "C") is the side of the point the bubble
	/// lies on. A blocking tutorial locks the level objects and, in a level, pauses the game.
	/// onClosed runs when it is closed.
	/// </summary>
	public void ShowInfoTapOrClick(string textKey, Vector2 position, GameObject pointTo, bool tapToClose, bool blocking, Action onClosed, string gravity = "C")
	{
		if (m_Label != null)
		{
			m_Label.text = Singleton<LangManager>.Instance.GetTextWithNewLines(textKey);
		}

		Vector3 point = new Vector3(position.x, position.y, transform.position.z);
		if (pointTo != null)
		{
			point = new Vector3(pointTo.transform.position.x, pointTo.transform.position.y, transform.position.z);
		}

		Vector2 size = m_Label != null ? Utils.GetPixelSize(m_Label) : Vector2.zero;
		transform.position = point + GravityOffset(gravity, size);

		m_Shown = true;
		m_Blocking = blocking;
		m_TapToClose = tapToClose;
		m_OnClosed = onClosed;
		m_ShownFrame = Time.frameCount;
		ShowComponents(true);

		if (m_Blocking)
		{
			ObjectBase.IgnoreCollisionsOnObjects = true;
		}

		if (m_Blocking && GameWorld.Instance != null)
		{
			GameWorld.Instance.TutorialOpen = true;
			m_PausedGame = true;
			Time.timeScale = 0.0f;
		}
	}

	/// <summary>
	/// Closes the shown tutorial. It gives play back (a blocking one also the level objects),
	/// unless a menu is open: the menu gives it back when it closes.
	/// </summary>
	public void HideTutorial()
	{
		if (!m_Shown)
		{
			return;
		}

		bool wasBlocking = m_Blocking;
		m_Shown = false;
		m_Blocking = false;
		ShowComponents(false);

		if (m_PausedGame)
		{
			m_PausedGame = false;
			if (GameWorld.Instance != null)
			{
				GameWorld.Instance.TutorialOpen = false;
			}
		}

		IngameMenu menu = IngameMenu.Instance;
		if (wasBlocking)
		{
			// The level tutorial is done; from now on the briefing lets play begin.
			m_TutorialFirst = false;

			if (menu == null || !menu.MenuVisible)
			{
				UnlockLevel();
			}
		}
		else if (menu != null && !menu.MenuVisible)
		{
			// A shown tutorial holds the time (IngameMenu.resumeGame leaves it to it): a hint closed
			// after the game was paused and resumed gives it back.
			Time.timeScale = 1.0f;
		}

		Action onClosed = m_OnClosed;
		m_OnClosed = null;
		if (onClosed != null)
		{
			onClosed();
		}
	}

	/// <summary>
	/// Level a01: points the player to the finish button, without blocking.
	/// </summary>
	public void OnFinishButtonAppeared()
	{
		if (!Singleton<SaveManager>.Instance.AreTutorialsOn)
		{
			return;
		}

		if (string.IsNullOrEmpty(Singleton<LangManager>.Instance.GetTextOrNull("tut_finish")))
		{
			return;
		}

		ShowInfoTapOrClick("tut_finish", m_LevelTextPosition, null, true, false, null);
	}

	/// <summary>
	/// Called when a menu closes while a blocking tutorial is shown: the level objects stay locked
	/// and only the tutorial's own parts take input again.
	/// </summary>
	public void UnlockTutorialObjects()
	{
		ObjectBase.IgnoreCollisionsOnObjects = true;
		ShowComponents(m_Shown);
	}

	/// <summary>
	/// Tutorials were turned off: closes the shown one and drops the pending one.
	/// </summary>
	public void Skip()
	{
		m_LevelTextKey = null;
		HideTutorial();
		m_TutorialFirst = false;
	}

	private void TryShowLevelTutorial()
	{
		IngameMenu menu = IngameMenu.Instance;
		if (menu == null || menu.BriefingMenu == null || GameWorld.Instance == null)
		{
			return;
		}

		if (menu.BriefingMenu.m_Visible)
		{
			m_BriefingSeen = true;
			return;
		}

		if (!m_BriefingSeen || menu.MenuVisible || menu.IsDialogueMenuActive || GameWorld.Instance.IsLevelFinished)
		{
			return;
		}

		string key = m_LevelTextKey;
		m_LevelTextKey = null;
		ShowInfoTapOrClick(key, m_LevelTextPosition, null, true, true, null);
	}

	private void UnlockLevel()
	{
		if (GameWorld.Instance == null)
		{
			return;
		}

		Time.timeScale = 1.0f;
		ObjectBase.IgnoreCollisionsOnObjects = false;
		if (GameWorld.Instance.ThiefMode)
		{
			FieldThiefMode[] fields = (FieldThiefMode[])GameObject.FindObjectsOfType(typeof(FieldThiefMode));
			foreach (FieldThiefMode f in fields)
			{
				f.IgnoreCollisionsOnField = false;
			}
		}
	}

	private static Vector3 GravityOffset(string gravity, Vector2 size)
	{
		Vector3 offset = Vector3.zero;
		string g = (gravity ?? string.Empty).ToUpperInvariant();
		if (g.Contains("N"))
		{
			offset.y = size.y * 0.5f;
		}
		else if (g.Contains("S"))
		{
			offset.y = -size.y * 0.5f;
		}

		if (g.Contains("E"))
		{
			offset.x = size.x * 0.5f;
		}
		else if (g.Contains("W"))
		{
			offset.x = -size.x * 0.5f;
		}

		return offset;
	}

	private void ShowComponents(bool show)
	{
		Utils.SetInteractive(gameObject, show);
	}
}
