using UnityEngine;

/// <summary>
/// An obstacle built up level by level (pier, stands). Its frame is its level, 0 = unbuilt; it can
/// be acted on while below m_maxLevel, and each level after the first uses the balance entry
/// "<original id><level + 1>". A PowerUpStand may boost it with a worker.
/// </summary>
public class LevelingObstacle : Obstacle
{
	protected int m_maxLevel;
	protected int m_level;
	protected string m_originalBalanceID;

	private int m_BoostValue;
	private bool m_Boosted;

	public int BoostValue
	{
		set { m_BoostValue = value; }
	}

	public bool Boosted
	{
		set { m_Boosted = value; }
	}

	/// <summary>
	/// The boost a PowerUpStand adds while its worker works.
	/// </summary>
	protected int CurrentBoost
	{
		get { return m_Boosted ? m_BoostValue : 0; }
	}

	protected override void Start()
	{
		base.Start();
		m_originalBalanceID = m_LevelObject != null ? m_LevelObject.BalanceID : string.Empty;
		if (m_maxLevel == 0 && m_FrameAssist != null)
		{
			m_maxLevel = m_FrameAssist.Length - 1;
		}
		m_level = m_FrameAssist != null ? Mathf.Min(m_FrameAssist.Frame, m_maxLevel) : 0;
	}

	public int GetLevel()
	{
		return m_level;
	}

	public override bool isDead()
	{
		return m_level < m_maxLevel;
	}

	public override bool isRunThrough()
	{
		return false;
	}

	protected override int getLivingFrame()
	{
		return m_level + 1;
	}

	public virtual bool CanWorkerLeavePowerUpStand(PowerUpStand stand)
	{
		return true;
	}

	protected virtual void setLevel(int level, bool init)
	{
		m_level = level;
		SetFrame(level);
		if (level > 0 && level < m_maxLevel)
		{
			switchSubType(m_originalBalanceID + (level + 1).ToString(), true);
		}
	}

	/// <summary>
	/// Goals count every level built; then the next level becomes the action.
	/// </summary>
	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		setLevel(m_level + 1, false);
		resetCreatureCounters();
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["level"] = m_level;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		setLevel(System.Convert.ToInt32(ctx["level"]), true);
	}

	/// <summary>
	/// A damaged stand lets the worker that boosted it go.
	/// </summary>
	public override void DamageMe()
	{
		foreach (PowerUpStand stand in FindObjectsOfType<PowerUpStand>())
		{
			if (stand.m_ConnectedStand == this)
			{
				stand.LetWorkerGo();
			}
		}
		base.DamageMe();
		setLevel(0, false);
	}
}
