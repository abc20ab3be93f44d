using UnityEngine;
using TMPro;

/// <summary>
/// A message with an OK button; starts hidden. setMessage() sets the text and the OK action,
/// show() opens it; OK hides it, then runs the action.
/// Expects, under the object holding this behaviour (found by name):
///   messageText  - TextMeshPro, the message
///   messageOk    - GuiBehavior + Collider2D, a TextMeshPro in its children (lang "messageOk")
///   background   - optional, Renderer + Collider2D that takes the taps behind the message
/// </summary>
public class MessageMenu : MonoBehaviour
{
	TextMeshPro m_Text;
	GuiBehavior m_OkButton;
	GuiBehavior.MouseDelegate m_OnOk;
	bool m_Visible = false;

	/// <summary>
	/// True while the message is shown.
	/// </summary>
	public bool Visable
	{
		get { return m_Visible; }
	}

	void Awake()
	{
		LangManager lm = Singleton<LangManager>.Instance;
		foreach (Transform t in transform)
		{
			switch (t.name)
			{
			case "messageText":
				m_Text = t.GetComponentInChildren<TextMeshPro>();
				break;
			case "messageOk":
				m_OkButton = t.GetComponentInChildren<GuiBehavior>();
				TextMeshPro label = t.GetComponentInChildren<TextMeshPro>();
				if (label != null)
				{
					label.text = lm.GetText("messageOk");
				}
				break;
			}
		}

		if (m_OkButton != null)
		{
			m_OkButton.OnMouseClick = OnOkClicked;
		}

		showComponents(false);
	}

	public void setMessage(string text, GuiBehavior.MouseDelegate onOk)
	{
		if (m_Text != null)
		{
			m_Text.text = text;
		}
		m_OnOk = onOk;
	}

	public void show()
	{
		showComponents(true);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	public void hide()
	{
		showComponents(false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
	}

	void OnOkClicked(GuiBehavior sender)
	{
		// Hidden first, so the action may open this message again.
		hide();
		GuiBehavior.MouseDelegate onOk = m_OnOk;
		if (onOk != null)
		{
			onOk(sender);
		}
	}

	void showComponents(bool isTrue)
	{
		Utils.SetInteractive(gameObject, isTrue);
		m_Visible = isTrue;
	}
}
