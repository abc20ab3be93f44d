/*
 * Shows an integer score in a child TextMeshPro and makes any attached GuiBehavior non-clickable.
 */
using UnityEngine;

public class Score:MonoBehaviour
{
	private TMPro.TextMeshPro m_Score;

	void Awake()
	{
		m_Score = GetComponentInChildren<TMPro.TextMeshPro>();
		GuiBehavior guiBehavior = GetComponent<GuiBehavior>();

		if(guiBehavior != null)
		{
			guiBehavior.Clickable = false;
		}
	}

	public int ScoreText
	{
		set
		{
			m_Score.text = value.ToString();
		}
	}
}
