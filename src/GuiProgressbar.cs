using UnityEngine;

/// <summary>
/// Horizontal bar drawn by the Renderer on the same object. Value (0..1) shortens it from the
/// right, keeping its left edge in place, so the bar's bounds show the filled part.
/// </summary>
public class GuiProgressbar : MonoBehaviour
{
	private bool m_Initialized = false;
	private Vector3 m_FullScale;
	private Vector3 m_FullLocalPosition;
	private float m_FullLocalWidth;
	private float m_Value = 1f;

	public float Value
	{
		set
		{
			Initialize();
			m_Value = Mathf.Clamp01(value);

			transform.localScale = new Vector3(m_FullScale.x * m_Value, m_FullScale.y, m_FullScale.z);
			// The left edge stays where it was at full size.
			transform.localPosition = new Vector3(m_FullLocalPosition.x - m_FullLocalWidth * 0.5f * (1f - m_Value),
			                                      m_FullLocalPosition.y,
			                                      m_FullLocalPosition.z);
		}
	}

	void Awake()
	{
		Initialize();
	}

	private void Initialize()
	{
		if (m_Initialized)
		{
			return;
		}

		m_Initialized = true;
		m_FullScale = transform.localScale;
		m_FullLocalPosition = transform.localPosition;
		m_FullLocalWidth = 0f;
		if (renderer != null)
		{
			float parentScale = transform.parent != null ? transform.parent.lossyScale.x : 1f;
			m_FullLocalWidth = parentScale != 0f ? renderer.bounds.size.x / parentScale : 0f;
		}
	}
}
