using UnityEngine;

/// <summary>
/// One line of the level summary: a caption and a value that counts up to its final amount with
/// the "gui_points_count" sound looping, then flashes the line effect. The caption is the
/// TextMeshPro child named "text" (else the first label), the value the one named "value" (else
/// the last label); with a single label both share it.
/// </summary>
public class SummaryReward : MonoBehaviour
{
	private const string COUNT_SOUND = "gui_points_count";

	private bool m_IsTime = false;
	private float m_FinalValue = 0f;
	private string m_RewardText = string.Empty;
	private ParticleSystem m_LineEffect;

	private bool m_Started = false;
	private bool m_Counting = false;
	private float m_Value;
	private float m_To;
	private float m_Speed;

	private TMPro.TextMeshPro m_TextLabel;
	private TMPro.TextMeshPro m_ValueLabel;

	public bool IsTime
	{
		set { m_IsTime = value; }
	}

	public float FinalValue
	{
		set { m_FinalValue = value; }
	}

	public string RewardText
	{
		set
		{
			m_RewardText = value ?? string.Empty;
			ShowValue(m_Started ? m_Value : 0f);
		}
	}

	/// <summary>
	/// The effect played over the line when its count ends (made by SummaryMenu for this line).
	/// </summary>
	public ParticleSystem SummaryLineEffect
	{
		set
		{
			m_LineEffect = value;
			if (m_LineEffect != null)
			{
				m_LineEffect.transform.position = transform.position;
			}
		}
	}

	/// <summary>
	/// True once the line has started counting.
	/// </summary>
	public bool Started
	{
		get { return m_Started; }
	}

	/// <summary>
	/// Counts from from to to at speed units a second (game time); duration is how long that takes
	/// (0 for no speed: the value is shown at once).
	/// </summary>
	public void startCounter(float from, float to, bool isTime, float speed, out float duration)
	{
		m_IsTime = isTime;
		m_Started = true;
		m_Value = from;
		m_To = to;
		m_Speed = speed;

		duration = speed > 0f ? Mathf.Abs(to - from) / speed : 0f;
		m_Counting = duration > 0f;

		ShowValue(m_Counting ? from : to);
		if (m_Counting)
		{
			PlayCountSound();
		}
	}

	void Update()
	{
		if (!m_Counting)
		{
			return;
		}

		m_Value = Mathf.MoveTowards(m_Value, m_To, m_Speed * Time.deltaTime);
		ShowValue(m_Value);

		if (m_Value == m_To)
		{
			m_Counting = false;
		}
		else
		{
			PlayCountSound();
		}
	}

	/// <summary>
	/// Ends the count on its final amount and plays the line effect. SummaryMenu stops the count
	/// sound after the last line.
	/// </summary>
	public void onCounterEnd()
	{
		m_Counting = false;
		m_Value = m_To;
		ShowValue(m_To);

		if (m_LineEffect != null)
		{
			m_LineEffect.transform.position = transform.position;
			StartCoroutine(Utils.PlayEffect(m_LineEffect, false));
			m_LineEffect = null;
		}
	}

	/// <summary>
	/// The summary was skipped: the line shows its final value at once.
	/// </summary>
	public void instantShow()
	{
		m_Counting = false;
		m_Value = m_FinalValue;
		ShowValue(m_FinalValue);
	}

	private void PlayCountSound()
	{
		AudioManager audio = Singleton<AudioManager>.Instance;
		if (!audio.IsPlayingFX(COUNT_SOUND))
		{
			audio.PlayFX(COUNT_SOUND);
		}
	}

	private void ShowValue(float value)
	{
		FindLabels();

		string valueText = m_IsTime ? Utils.TimeToString(value) : ((int)value).ToString();

		if (m_ValueLabel != null && m_ValueLabel == m_TextLabel)
		{
			m_ValueLabel.text = m_RewardText + " " + valueText;
			return;
		}

		if (m_TextLabel != null)
		{
			m_TextLabel.text = m_RewardText;
		}

		if (m_ValueLabel != null)
		{
			m_ValueLabel.text = valueText;
		}
	}

	private void FindLabels()
	{
		if (m_TextLabel != null || m_ValueLabel != null)
		{
			return;
		}

		TMPro.TextMeshPro[] labels = GetComponentsInChildren<TMPro.TextMeshPro>(true);
		foreach (TMPro.TextMeshPro label in labels)
		{
			if (label.name == "text")
			{
				m_TextLabel = label;
			}
			else if (label.name == "value")
			{
				m_ValueLabel = label;
			}
		}

		if (labels.Length > 0)
		{
			if (m_TextLabel == null)
			{
				m_TextLabel = labels[0];
			}

			if (m_ValueLabel == null)
			{
				m_ValueLabel = labels[labels.Length - 1];
			}
		}
	}
}
