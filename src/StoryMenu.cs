using UnityEngine;

/// <summary>
/// A story page in a level: the lang text of the story id on the first label, closed with a tap,
/// which gives play back through IngameMenu.OnHiddenStoryMenu.
/// </summary>
public class StoryMenu : MonoBehaviour
{
	private TMPro.TextMeshPro m_Label;
	private bool m_Visible = false;
	private int m_ShownFrame = -1;

	void Awake()
	{
		m_Label = GetComponentInChildren<TMPro.TextMeshPro>();
		ShowComponents(m_Visible);
	}

	void Update()
	{
		if (m_Visible && Time.frameCount != m_ShownFrame && Input.GetMouseButtonUp(0))
		{
			hide();
		}
	}

	public void show(string storyId)
	{
		if (m_Label != null)
		{
			m_Label.text = Singleton<LangManager>.Instance.GetTextWithNewLines(storyId);
		}

		m_Visible = true;
		m_ShownFrame = Time.frameCount;
		ShowComponents(true);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	private void hide()
	{
		m_Visible = false;
		ShowComponents(false);
		IngameMenu.Instance.OnHiddenStoryMenu();
	}

	private void ShowComponents(bool show)
	{
		Utils.SetInteractive(gameObject, show);
	}
}
