using UnityEngine;
using System.Collections;

/// <summary>
/// Resource counter with a red overlay that can flash over it.
/// </summary>
public class ResFrame:MonoBehaviour
{
	private GuiBehavior m_NormalFrame;
	private GuiBehavior m_RedFrame;
	private bool m_IsBlinking;

	private static float BLINK_TIME = 0.25f;
	private static Color TRANSPARENT = new Color(1, 1, 1, 0);

	//
	// getter and setter to set the text count of resources
	//
	public string LabelCount
	{
		set
		{
			if(m_NormalFrame != null)
			{
				m_NormalFrame.TMProLabel.text = value;
			}
		}
	}

	//
	// setter of the resource type (image)
	//
	public int ResourceFrame
	{
		set
		{
			if(m_NormalFrame != null)
			{
				m_NormalFrame.FrameGlobal = value;
			}
			if(m_RedFrame != null)
			{
				m_RedFrame.FrameGlobal = value;
			}
		}
	}

	//
	// unity functions below:
	//

	void Awake()
	{
		m_IsBlinking = false;
		m_NormalFrame = gameObject.transform.GetComponent<GuiBehavior>();
		m_RedFrame = gameObject.transform.FindChild("resRedFrame").GetComponent<GuiBehavior>();
		// The red overlay stays hidden until it blinks.
		m_RedFrame.GetComponent<SpriteRenderer>().color = TRANSPARENT;

		m_NormalFrame.Clickable = false;
		m_RedFrame.Clickable = false;
	}

	//
	// action a blink of a frame
	//
	public IEnumerator Blink()
	{
		m_IsBlinking = true;
		yield return new WaitForSeconds(0.01f);
		// Ping-pong at 0.25 s per leg, and StopBlink ends it after 1 s, which is two fades in and
		// two fades out. Estimated time keeps it running while the game is paused.
		LeanTween.alpha(m_RedFrame.gameObject, 1f, BLINK_TIME).setUseEstimatedTime(true).setLoopPingPong();
		Invoke("StopBlink", BLINK_TIME * 4f);
	}

	//
	// stops the blink action after a certian amount of time
	//
	public void StopBlink()
	{
		if(m_IsBlinking)
		{
			LeanTween.cancel(m_RedFrame.gameObject);
			m_RedFrame.GetComponent<SpriteRenderer>().color = TRANSPARENT;
			m_IsBlinking = false;
			// When StopBlink is called early, the pending invoke is dropped so it cannot end a
			// later blink.
			if(IsInvoking("StopBlink"))
			{
				CancelInvoke("StopBlink");
			}
		}
	}
}
