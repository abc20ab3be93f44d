using UnityEngine;

/// <summary>
/// Spinner on the paywall while the store is busy. Hidden until Show; spins in real time, since
/// the store may answer while the game is paused.
/// </summary>
public class PaywallLoadingIndicator : MonoBehaviour
{
	public float m_DegreesPerSecond = 270f;

	private bool m_Visible = false;

	void Awake()
	{
		ShowComponents(false);
	}

	void Update()
	{
		if (m_Visible)
		{
			transform.Rotate(0f, 0f, -m_DegreesPerSecond * Time.unscaledDeltaTime);
		}
	}

	public void Show()
	{
		m_Visible = true;
		ShowComponents(true);
	}

	public void Hide()
	{
		m_Visible = false;
		ShowComponents(false);
	}

	private void ShowComponents(bool show)
	{
		foreach (Renderer rend in GetComponentsInChildren<Renderer>(true))
		{
			rend.enabled = show;
		}
	}
}
