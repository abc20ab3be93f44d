using UnityEngine;

/// <summary>
/// A worker who runs the pumps. Once a pump is built and free, he goes there, starts its water
/// spawner, pumps until the spawn ends, then walks home and adds the water he carries to the stock.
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

	/// <summary>
	/// At home with nothing to carry, he goes to a built pump that nobody works at.
	/// </summary>
	void Update()
	{
		if (!IsAtHome || Busy || m_HasWater || GameWorld.Instance == null || !GameWorld.Instance.IsLevelStarted)
		{
			return;
		}
		foreach (Pump pump in FindObjectsOfType<Pump>())
		{
			if (!pump.isDead() && !pump.Reserved && Goto(pump))
			{
				pump.Reserved = true;
				return;
			}
		}
	}

	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		if (m_Target == null)
		{
			setIdle();
		}
		if (m_HasWater && IsAtHome)
		{
			m_HasWater = false;
			int[] water = new int[6];
			water[(int)SpecialResourceType.Water] = 1;
			IngameMenu.Instance.SpawnResourceIndicators(gameObject, null, water);
			Singleton<ResourceManager>.Instance.AddSpecialResource(SpecialResourceType.Water, 1);
		}
	}

	private void OnSpawnEnd()
	{
		m_Spawner = null;
		m_HasWater = true;
		GoHome();
	}
}
