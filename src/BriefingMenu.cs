using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// Level briefing: the level's title, its goals with their progress and the bonus goal. Shown at
/// the start of the level and when the goals are opened on mobile; a tap closes it and gives play
/// back through IngameMenu.OnHiddenBriefingMenu.
/// The labels are the TextMeshPro children named "title" and "goals"; without them the first label
/// shows everything.
/// </summary>
public class BriefingMenu : MonoBehaviour
{
	public bool m_Visible = false;

	private List<Goal> m_Goals = new List<Goal>();
	private TMPro.TextMeshPro m_TitleLabel;
	private TMPro.TextMeshPro m_GoalsLabel;
	private int m_ShownFrame = -1;

	void Awake()
	{
		foreach (TMPro.TextMeshPro label in GetComponentsInChildren<TMPro.TextMeshPro>(true))
		{
			if (label.name == "title")
			{
				m_TitleLabel = label;
			}
			else if (label.name == "goals")
			{
				m_GoalsLabel = label;
			}
		}

		if (m_GoalsLabel == null)
		{
			m_GoalsLabel = GetComponentInChildren<TMPro.TextMeshPro>();
		}

		ShowComponents(m_Visible);
	}

	void Update()
	{
		// The back key is handled by PauseMenu; a tap closes the briefing, but not the tap that
		// opened it.
		if (m_Visible && Time.frameCount != m_ShownFrame && Input.GetMouseButtonUp(0))
		{
			hide();
		}
	}

	public void initGoals(List<Goal> goals)
	{
		m_Goals = goals != null ? new List<Goal>(goals) : new List<Goal>();
		UpdateTexts();
	}

	public void show()
	{
		UpdateTexts();
		m_Visible = true;
		m_ShownFrame = Time.frameCount;
		ShowComponents(true);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	public void hide()
	{
		if (!m_Visible)
		{
			return;
		}

		m_Visible = false;
		ShowComponents(false);
		IngameMenu.Instance.OnHiddenBriefingMenu();
	}

	/// <summary>
	/// The goal lines are the goals' own texts, so they show the current progress.
	/// </summary>
	private void UpdateTexts()
	{
		LangManager lang = Singleton<LangManager>.Instance;
		LevelManager levels = Singleton<LevelManager>.Instance;

		string title = lang.GetText(levels.LevelID + "_title");

		StringBuilder goals = new StringBuilder();
		foreach (Goal goal in m_Goals)
		{
			if (goal == null)
			{
				continue;
			}

			TMPro.TextMeshPro goalLabel = goal.GetComponentInChildren<TMPro.TextMeshPro>();
			if (goalLabel != null && !string.IsNullOrEmpty(goalLabel.text))
			{
				goals.Append("- ").Append(goalLabel.text).Append('\n');
			}
		}

		string bonusGoal = levels.CurrentLevel.BonusDesignGoal;
		if (!string.IsNullOrEmpty(bonusGoal))
		{
			// The bonus goal's text names itself a bonus ("Bonus: ..."), as in the goal bar.
			goals.Append(lang.GetGoalText(bonusGoal)).Append('\n');
		}

		string goalsText = goals.ToString().TrimEnd('\n');

		if (m_TitleLabel != null)
		{
			m_TitleLabel.text = title;
			if (m_GoalsLabel != null && m_GoalsLabel != m_TitleLabel)
			{
				m_GoalsLabel.text = goalsText;
			}
		}
		else if (m_GoalsLabel != null)
		{
			m_GoalsLabel.text = title + "\n" + goalsText;
		}
	}

	private void ShowComponents(bool show)
	{
		Utils.SetInteractive(gameObject, show);
	}
}
