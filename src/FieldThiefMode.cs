using UnityEngine;

/// <summary>
/// A field the thief can be sent to in thief mode. Hovering shows the indicator when the thief can
/// get there; a tap sends him. Taps are ignored until the level lets the player act.
/// </summary>
public class FieldThiefMode : RaycastMonoBehavior
{
	private Field m_Field;
	private bool m_IgnoreCollisionsOnField = true;

	public Field Field
	{
		get
		{
			if (m_Field == null)
			{
				m_Field = GetComponent<Field>();
				if (m_Field == null)
					m_Field = Field.FindNearest(transform.position);
			}
			return m_Field;
		}
	}

	public bool IgnoreCollisionsOnField
	{
		get { return m_IgnoreCollisionsOnField; }
		set { m_IgnoreCollisionsOnField = value; }
	}

	/// <summary>
	/// The thief stands still elsewhere and has a way here.
	/// </summary>
	public bool IsReachable
	{
		get
		{
			if (GameWorld.Instance == null)
				return false;
			Worker thief = GameWorld.Instance.ThiefModeWorker;
			Field target = Field;
			if (thief == null || thief.Busy || target == null || thief.ParentField == null)
				return false;
			if (target == thief.ParentField || target.isBlocking())
				return false;
			return Singleton<PathfindingManager>.Instance.FindPath(thief.ParentField, target, thief) != null;
		}
	}

	private bool Ignored
	{
		get { return m_IgnoreCollisionsOnField || ObjectBase.IgnoreCollisionsOnObjects; }
	}

	public override int GetRaycastPriority()
	{
		return IsReachable ? 1 : 0;
	}

	public override void OnSortedMouseEnter()
	{
		if (Ignored)
			return;
		IngameMenu.Instance.Indicator.FieldObj = this;
	}

	public override void OnSortedMouseExit()
	{
		if (IngameMenu.Instance.Indicator.FieldObj == this)
			IngameMenu.Instance.Indicator.FieldObj = null;
	}

	public override void OnSortedMouseUpAsButton()
	{
		if (Ignored || !IsReachable)
			return;
		IngameMenu.Instance.Indicator.FieldObj = null;
		GameWorld.Instance.ThiefModeWorker.Goto_simple(Field);
	}
}
