using UnityEngine;

/// <summary>
/// A worker who runs the pumps. Sent to a built pump, he starts its water spawner, pumps until the
/// spawn ends, then walks home carrying the water.
/// </summary>
public class Waterguy : CreatureBase
{
	public string m_PumpAnimation = "Pump";

	private WaterSpawner m_Spawner = null;
	private bool m_HasWater = false;

	public override bool IsPlayerCreature
	{
		get { return true; }
	}

	/// <summary>
	/// True after a finished pumping, until the water is handed over.
	/// </summary>
	public bool HasWater
	{
		get { return m_HasWater; }
		set { m_HasWater = value; }
	}

	protected override void Start()
	{
		base.Start();
		IsAtHome = true;
		setIdle();
	}

	/// <summary>
	/// Called by a built pump on arrival: pump with its spawner until the water spawn ends.
	/// </summary>
	public void restartSpawn(WaterSpawner spawner)
	{
		if (spawner == null)
		{
			GoHome();
			return;
		}
		m_Spawner = spawner;
		m_Working = true;
		setAnimation(m_PumpAnimation);
		spawner.StartSpawn(OnSpawnEnd);
	}

	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		if (m_Target == null)
		{
			setIdle();
		}
	}

	private void OnSpawnEnd()
	{
		m_Spawner = null;
		m_HasWater = true;
		GoHome();
	}
}
