using UnityEngine;

/// <summary>
/// Keeps a GUI object at an anchor of the GUI camera's view (a corner, an edge centre or the
/// centre) plus Offset, so the layout follows the screen's aspect. The GUI camera is the camera
/// tagged "GuiCamera", else Camera.main. The object is placed again when Anchor or Offset change
/// and when the view's size changes.
/// </summary>
public class GuiResponsive : MonoBehaviour
{
	public enum GuiAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	// Inspector values
	public GuiAnchor m_Anchor = GuiAnchor.MiddleCenter;
	public Vector2 m_Offset;

	Camera m_GuiCamera;
	float m_LastHalfWidth = -1f;
	float m_LastHalfHeight = -1f;
	Vector3 m_LastCameraPos;

	public Vector2 Offset
	{
		get { return m_Offset; }
		set { m_Offset = value; UpdatePosition(); }
	}

	public GuiAnchor Anchor
	{
		get { return m_Anchor; }
		set { m_Anchor = value; UpdatePosition(); }
	}

	/// <summary>
	/// Half the width of the GUI camera's view, in world units.
	/// </summary>
	public float HalfViewWidth
	{
		get
		{
			Camera cam = GuiCamera;
			return cam != null ? cam.aspect * cam.orthographicSize : 0f;
		}
	}

	Camera GuiCamera
	{
		get
		{
			if (m_GuiCamera == null)
			{
				GameObject go = GameObject.FindWithTag("GuiCamera");
				if (go != null)
				{
					m_GuiCamera = go.GetComponent<Camera>();
				}
				if (m_GuiCamera == null)
				{
					m_GuiCamera = Camera.main;
				}
			}
			return m_GuiCamera;
		}
	}

	void Start()
	{
		UpdatePosition();
	}

	void LateUpdate()
	{
		Camera cam = GuiCamera;
		if (cam == null)
		{
			return;
		}
		if (cam.orthographicSize != m_LastHalfHeight || cam.aspect * cam.orthographicSize != m_LastHalfWidth || cam.transform.position != m_LastCameraPos)
		{
			UpdatePosition();
		}
	}

	/// <summary>
	/// Places the object at the anchor point of the view plus Offset; z is kept.
	/// </summary>
	public void UpdatePosition()
	{
		Camera cam = GuiCamera;
		if (cam == null)
		{
			return;
		}

		float halfHeight = cam.orthographicSize;
		float halfWidth = cam.aspect * halfHeight;
		m_LastHalfHeight = halfHeight;
		m_LastHalfWidth = halfWidth;
		m_LastCameraPos = cam.transform.position;

		int column = (int)m_Anchor % 3;	// 0 left, 1 centre, 2 right
		int row = (int)m_Anchor / 3;		// 0 upper, 1 middle, 2 lower

		float x = (column - 1) * halfWidth;
		float y = (1 - row) * halfHeight;

		Vector3 pos = transform.position;
		transform.position = new Vector3(m_LastCameraPos.x + x + m_Offset.x, m_LastCameraPos.y + y + m_Offset.y, pos.z);
	}
}
