using UnityEngine;

/// <summary>
/// A player's worker. It is sent to an object, works there while the object holds it, and walks
/// home when the object's action finishes. In thief mode the level's one worker is the thief.
/// </summary>
public class Worker : CreatureBase
{
	public HumanResourceType m_CreatureType = HumanResourceType.YndikatLeader;
	/// <summary>
	/// The extra worker of the "add one worker" bonus.
	/// </summary>
	public bool m_IsBonusWorker = false;

	public bool IsBonusWorker
	{
		get { return m_IsBonusWorker; }
	}

	public HumanResourceType CreatureType
	{
		get { return m_CreatureType; }
	}

	public override bool IsPlayerCreature
	{
		get { return true; }
	}

	protected override void Start()
	{
		base.Start();
		IsAtHome = true;
		setIdle();

		GameWorld world = GameWorld.Instance;
		if (world != null && world.ThiefMode && world.ThiefModeWorker == null)
		{
			world.ThiefModeWorker = this;
		}
	}

	protected override void Step()
	{
		base.Step();
		// Each field the thief enters may be in a guard's sight.
		GameWorld world = GameWorld.Instance;
		if (world != null && world.ThiefMode && world.ThiefModeWorker == this)
		{
			world.ThiefMode_CheckCatchToleration();
		}
	}

	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		if (m_Target == null)
		{
			setIdle();
		}
	}

	protected override void OnDestroy()
	{
		GameWorld world = GameWorld.Instance;
		if (world != null && world.ThiefModeWorker == this)
		{
			world.ThiefModeWorker = null;
		}
		base.OnDestroy();
	}
}
