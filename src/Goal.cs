using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One goal of the level ("type subtype count" in the level sheet): finish the actions of a
/// number of level objects whose balance id is the subtype (or starts with it). Counts each object
/// once (a pier or stand once a level) as its ObjectActionFinish event comes, shows its text in the
/// goal bar, and tells the level when every goal is done.
/// </summary>
public class Goal : MonoBehaviour
{
	// Space kept after a goal's text in the goal bar.
	public float m_Spacing = 24f;

	private static readonly Color NEUTRAL_COLOR = new Color32(255, 255, 102, 255);
	private static readonly Color COMPLETE_COLOR = new Color32(102, 255, 102, 255);

	private string m_Type = string.Empty;
	private string m_Subtype = string.Empty;
	private int m_Required = 1;
	private int m_Amount = 0;
	private bool m_Completed = false;
	private HashSet<ObjectBase> m_CountedObjects = new HashSet<ObjectBase>();

	private TMPro.TextMeshPro m_Label;
	private GuiBehavior m_Dot;

	private bool m_Positioned = false;
	private Vector2 m_Position;

	public bool Completed
	{
		get { return m_Completed; }
	}

	public void Initialize(string type, string subtype, int required)
	{
		FindParts();

		m_Type = type;
		m_Subtype = subtype;
		// As in the goal text, a count of zero or less means one.
		m_Required = required > 0 ? required : 1;
		m_Amount = 0;
		m_Completed = false;
		m_CountedObjects.Clear();

		UpdateText();

		EventManager em = Singleton<EventManager>.Instance;
		em.Unbind(this);
		em.Bind(GameEvent.ObjectActionFinish, this, OnObjectActionFinish);
	}

	/// <summary>
	/// Places the goal in the goal bar with its left edge at position, and returns the width it
	/// takes, so the next goal follows it.
	/// </summary>
	public float UpdatePosition(Vector2 position)
	{
		FindParts();

		m_Position = position;
		m_Positioned = true;

		float width = m_Spacing;
		if (m_Label != null)
		{
			width += Utils.GetPixelSize(m_Label).x;
		}

		transform.position = new Vector3(position.x + width * 0.5f, position.y, transform.position.z);
		return width;
	}

	/// <summary>
	/// Lays out the whole goal bar again from where its first goal starts, as the goal texts
	/// change width when their counts go up. GoalMenu calls it for one goal at a time.
	/// </summary>
	public void UpdateGoalsPosition()
	{
		if (IngameMenu.Instance == null || IngameMenu.Instance.Goals == null || MobileUtils.UseMobileGoals)
		{
			return;
		}

		List<Goal> goals = IngameMenu.Instance.Goals;
		if (goals.Count == 0 || !goals[0].m_Positioned)
		{
			return;
		}

		Vector2 cursor = goals[0].m_Position;
		foreach (Goal goal in goals)
		{
			cursor.x += goal.UpdatePosition(cursor);
		}
	}

	/// <summary>
	/// Plays the effect at the left edge of the goal's text.
	/// </summary>
	public void PlayGoalEffect(ParticleSystem fx)
	{
		if (fx == null)
		{
			return;
		}

		FindParts();

		Vector3 pos = transform.position;
		if (m_Label != null && m_Label.renderer != null)
		{
			pos = m_Label.renderer.bounds.center;
			pos.x -= m_Label.renderer.bounds.extents.x;
		}

		fx.transform.position = pos;
		StartCoroutine(Utils.PlayEffect(fx, true));
	}

	void OnDestroy()
	{
		if (Singleton<EventManager>.Instance)
		{
			Singleton<EventManager>.Instance.Unbind(this);
		}
	}

	private void OnObjectActionFinish(object param)
	{
		ObjectBase obj = param as ObjectBase;
		// A leveling obstacle (pier, stand) counts each level built.
		if (m_Completed || obj == null || (m_CountedObjects.Contains(obj) && !(obj is LevelingObstacle)) || obj.IgnoreGoal() || !Matches(obj))
		{
			return;
		}

		m_CountedObjects.Add(obj);
		m_Amount++;

		if (m_Amount >= m_Required)
		{
			m_Completed = true;
			OnCompleted();
		}

		UpdateText();

		IngameMenu menu = IngameMenu.Instance;
		if (menu != null && menu.GoalMenu != null && !MobileUtils.UseMobileGoals)
		{
			menu.GoalMenu.RegisterGoalForMoving(this);
		}

		Singleton<EventManager>.Instance.Trigger(GameEvent.GoalUpdated, this);

		if (m_Completed && menu != null && menu.AreGoalsCompleted() && GameWorld.Instance != null)
		{
			GameWorld.Instance.OnLevelFinished();
		}
	}

	/// <summary>
	/// The subtype names a balance id: the object's own id or its base id (so a goal on "pier"
	/// also counts "pier2", and one on "wood" not the "woodstand").
	/// </summary>
	private bool Matches(ObjectBase obj)
	{
		LevelObject levelObject = obj.ObjectLevelObject;
		if (levelObject == null || string.IsNullOrEmpty(m_Subtype))
		{
			return false;
		}

		string balanceId = levelObject.BalanceID ?? string.Empty;
		string baseId = levelObject.Balance != null ? levelObject.Balance.BaseId : null;

		// A watering goal counts plants being watered: grown, they take their "<id>Water" entry.
		if (m_Type == "water")
		{
			return string.Equals(balanceId, m_Subtype + "Water", StringComparison.OrdinalIgnoreCase);
		}

		return string.Equals(balanceId, m_Subtype, StringComparison.OrdinalIgnoreCase)
			|| string.Equals(baseId, m_Subtype, StringComparison.OrdinalIgnoreCase);
	}

	private void OnCompleted()
	{
		Singleton<AudioManager>.Instance.PlayFX("g_goal_complete");

		IngameMenu menu = IngameMenu.Instance;
		if (!MobileUtils.UseMobileGoals && menu != null && menu.m_GoalEffectPrefab != null)
		{
			GameObject fx = Instantiate(menu.m_GoalEffectPrefab) as GameObject;
			PlayGoalEffect(fx.GetComponentInChildren<ParticleSystem>());
		}
	}

	private void UpdateText()
	{
		if (m_Label != null && !string.IsNullOrEmpty(m_Type))
		{
			// A finished goal drops its "(n/m)" part.
			m_Label.text = Singleton<LangManager>.Instance.GetGoalText(m_Type, m_Subtype, Mathf.Min(m_Amount, m_Required), m_Required, m_Completed, false);
			m_Label.color = m_Completed ? COMPLETE_COLOR : NEUTRAL_COLOR;
		}

		// The dot uses the frames of the bonus goal's dot: 2 open, 1 done.
		if (m_Dot != null)
		{
			m_Dot.FrameGlobal = m_Completed ? 1 : 2;
		}
	}

	private void FindParts()
	{
		if (m_Label == null)
		{
			m_Label = GetComponentInChildren<TMPro.TextMeshPro>();
		}

		if (m_Dot == null)
		{
			Transform dot = transform.FindChild("dot");
			if (dot != null)
			{
				m_Dot = dot.GetComponent<GuiBehavior>();
			}
		}
	}
}
