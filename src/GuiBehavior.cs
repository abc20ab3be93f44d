using UnityEngine;
using TMPro;

/// <summary>
/// A clickable sprite or label of the GUI. SortedRaycastManager sends it the sorted mouse messages;
/// it shows the matching frame of the FrameAssist on the same object (if any) and calls
/// OnMouseClick when a press and release land on it while it is Clickable.
/// Expects: a Collider2D on the same object (to be hit), optionally a FrameAssist + SpriteRenderer
/// and a TextMeshPro in its children (TMProLabel).
/// </summary>
public class GuiBehavior : MonoBehaviour
{
	public delegate void MouseDelegate(GuiBehavior sender);

	/// <summary>
	/// Called with this behaviour when the object is clicked while Clickable.
	/// </summary>
	public MouseDelegate OnMouseClick;

	// Inspector values: frames of the FrameAssist for each state.
	public bool m_Clickable = true;
	public int m_FrameNormal = 0;
	public int m_FrameMouseOver = 0;
	public int m_FrameMouseClick = 0;
	public int m_FrameDisabled = 0;

	FrameAssist m_FrameAssist;
	TextMeshPro m_Label;
	bool m_MouseOver;
	bool m_MouseDown;
	bool m_Initialized;

	public bool Clickable
	{
		get { return m_Clickable; }
		set
		{
			Init();
			m_Clickable = value;
			if (!value)
			{
				m_MouseDown = false;
			}
			UpdateFrame();
		}
	}

	/// <summary>
	/// Sets the frame of every state at once.
	/// </summary>
	public int FrameGlobal
	{
		set
		{
			m_FrameNormal = value;
			m_FrameMouseOver = value;
			m_FrameMouseClick = value;
			m_FrameDisabled = value;
			UpdateFrame();
		}
	}

	public int FrameNormal
	{
		get { return m_FrameNormal; }
		set { m_FrameNormal = value; UpdateFrame(); }
	}

	public int FrameMouseOver
	{
		set { m_FrameMouseOver = value; UpdateFrame(); }
	}

	public int FrameMouseClick
	{
		set { m_FrameMouseClick = value; UpdateFrame(); }
	}

	public int FrameDisabled
	{
		set { m_FrameDisabled = value; UpdateFrame(); }
	}

	/// <summary>
	/// The first TextMeshPro on this object or its children.
	/// </summary>
	public TextMeshPro TMProLabel
	{
		get
		{
			if (m_Label == null)
			{
				m_Label = GetComponentInChildren<TextMeshPro>();
			}
			return m_Label;
		}
	}

	/// <summary>
	/// A child by name (a path as Transform.FindChild takes it), or null.
	/// </summary>
	public GameObject FindChild(string name)
	{
		Transform child = transform.FindChild(name);
		return child != null ? child.gameObject : null;
	}

	public virtual void Awake()
	{
		Init();
	}

	/// <summary>
	/// Subclasses may skip base.Awake, so every member initialises on first use.
	/// </summary>
	void Init()
	{
		if (m_Initialized)
		{
			return;
		}
		m_Initialized = true;
		m_FrameAssist = GetComponent<FrameAssist>();
	}

	void UpdateFrame()
	{
		Init();
		if (m_FrameAssist == null)
		{
			m_FrameAssist = GetComponent<FrameAssist>();
		}
		if (m_FrameAssist == null || m_FrameAssist.Length == 0 || GetComponent<SpriteRenderer>() == null)
		{
			return;
		}

		int frame = m_FrameNormal;
		if (!m_Clickable)
		{
			frame = m_FrameDisabled;
		}
		else if (m_MouseDown && m_MouseOver)
		{
			frame = m_FrameMouseClick;
		}
		else if (m_MouseOver)
		{
			frame = m_FrameMouseOver;
		}
		m_FrameAssist.Frame = frame;
	}

	public void OnSortedMouseEnter()
	{
		m_MouseOver = true;
		UpdateFrame();
	}

	public void OnSortedMouseExit()
	{
		m_MouseOver = false;
		m_MouseDown = false;
		UpdateFrame();
	}

	public void OnSortedMouseDown()
	{
		m_MouseDown = m_Clickable;
		UpdateFrame();
	}

	public void OnSortedMouseUp()
	{
		m_MouseDown = false;
		UpdateFrame();
	}

	public void OnSortedMouseUpAsButton()
	{
		m_MouseDown = false;
		UpdateFrame();
		if (m_Clickable && OnMouseClick != null)
		{
			OnMouseClick(this);
		}
	}
}
