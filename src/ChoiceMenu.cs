using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Menu of the levels a plant may be grown to, opened over the plant. Its buttons are the
/// GuiBehavior children, in order: the first grows level 1, the next level 2, and so on; as many
/// are shown as the plant offers. An inactive menu only shows the choices. A tap elsewhere closes
/// it.
/// </summary>
public class ChoiceMenu : MonoBehaviour
{
	public float m_ButtonSpacing = 80f;
	public float m_VerticalOffset = 90f;

	private GuiBehavior[] m_Buttons;
	private ObjectBase m_Target;
	private bool m_Active;
	private int m_TargetLevel;
	private int m_TargetScreenPosition;
	private int m_ShownFrame = -1;
	private bool m_Clicked = false;
	private Camera m_MainCamera;
	private Camera m_GuiCamera;

	/// <summary>
	/// The object the menu is open for, null while closed.
	/// </summary>
	public ObjectBase Target
	{
		get { return m_Target; }
	}

	/// <summary>
	/// The number of levels offered.
	/// </summary>
	public int TargetLevel
	{
		get { return m_TargetLevel; }
	}

	/// <summary>
	/// 0 when the target is in the lower half of the screen (the menu opens above it), 1 in the
	/// upper half (the menu opens below it).
	/// </summary>
	public int TargetScreenPosition
	{
		get { return m_TargetScreenPosition; }
	}

	void Awake()
	{
		FindButtons();
		ShowComponents(false);
	}

	void LateUpdate()
	{
		bool clicked = m_Clicked;
		m_Clicked = false;

		if (m_Target == null)
		{
			return;
		}

		PlaceOverTarget();

		// Clicks on the buttons are handled in Update, before this.
		if (!clicked && Time.frameCount != m_ShownFrame && Input.GetMouseButtonUp(0))
		{
			if (Tutorial.Instance == null || !Tutorial.Instance.IsBlocking)
			{
				Hide();
			}
		}
	}

	public void Show(ObjectBase target, bool active = true)
	{
		if (target == null)
		{
			return;
		}

		FindButtons();

		Plant plant = target as Plant;
		m_Target = target;
		m_Active = active;
		m_TargetLevel = plant != null ? Mathf.Max(1, plant.AvailablePlantLevel) : 1;
		m_ShownFrame = Time.frameCount;

		for (int i = 0; i < m_Buttons.Length; i++)
		{
			bool used = i < m_TargetLevel;
			m_Buttons[i].gameObject.SetActive(used);
			m_Buttons[i].Clickable = active;
		}

		ShowComponents(true);
		PlaceOverTarget();
	}

	public void Hide()
	{
		m_Target = null;
		ShowComponents(false);
	}

	private void OnChoice(int level)
	{
		m_Clicked = true;
		if (!m_Active || m_Target == null)
		{
			return;
		}

		Plant plant = m_Target as Plant;
		Hide();
		if (plant != null)
		{
			plant.BuildByChoice(level);
		}
	}

	/// <summary>
	/// The target's place seen by the main camera, in GUI camera units, as the cost tooltip does;
	/// the buttons are spread in a row above or below it.
	/// </summary>
	private void PlaceOverTarget()
	{
		if (m_MainCamera == null)
		{
			m_MainCamera = Camera.main;
		}

		if (m_GuiCamera == null)
		{
			GameObject gui = GameObject.FindWithTag("GuiCamera");
			m_GuiCamera = gui != null ? gui.GetComponent<Camera>() : m_MainCamera;
		}

		if (m_MainCamera == null || m_GuiCamera == null)
		{
			return;
		}

		float ratio = m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize;
		Vector2 pixel = new Vector2((m_Target.transform.position.x - m_MainCamera.transform.position.x) * ratio,
		                            (m_Target.transform.position.y - m_MainCamera.transform.position.y) * ratio);

		m_TargetScreenPosition = pixel.y < 0f ? 0 : 1;
		float y = m_TargetScreenPosition == 0 ? pixel.y + m_VerticalOffset : pixel.y - m_VerticalOffset;

		Vector3 guiCenter = m_GuiCamera.transform.position;
		transform.position = new Vector3(guiCenter.x + pixel.x, guiCenter.y + y, transform.position.z);

		for (int i = 0; i < m_Buttons.Length && i < m_TargetLevel; i++)
		{
			Vector3 local = m_Buttons[i].transform.localPosition;
			m_Buttons[i].transform.localPosition = new Vector3((i - (m_TargetLevel - 1) * 0.5f) * m_ButtonSpacing, 0f, local.z);
		}
	}

	private void FindButtons()
	{
		if (m_Buttons != null)
		{
			return;
		}

		List<GuiBehavior> buttons = new List<GuiBehavior>();
		foreach (GuiBehavior button in GetComponentsInChildren<GuiBehavior>(true))
		{
			if (button.gameObject != gameObject)
			{
				buttons.Add(button);
			}
		}

		m_Buttons = buttons.ToArray();
		for (int i = 0; i < m_Buttons.Length; i++)
		{
			int level = i + 1;
			m_Buttons[i].OnMouseClick = delegate(GuiBehavior sender)
			{
				OnChoice(level);
			};
		}
	}

	private void ShowComponents(bool show)
	{
		Utils.SetInteractive(gameObject, show);
	}
}
