using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's stock: the basic resources (Wood, Seed, Tool, Rock, Cash) shown in the resource
/// frames, the special ones (water, coins, mana, TNT, oxygen) and the player's workers by type.
/// Every change fires GameEvent.ResourceChanged.
/// </summary>
public class ResourceManager : Singleton<ResourceManager>
{
	private int[] m_Resources = new int[5];
	private int[] m_SpecialResources = new int[6];
	private ResFrame[] m_Frames = new ResFrame[5];
	private List<Worker> m_Workers = new List<Worker>();

	/// <summary>
	/// Starts the level's stock from its level data and takes in the level's workers.
	/// </summary>
	public void Initialize()
	{
		LevelManager.LevelData data = Singleton<LevelManager>.Instance.CurrentLevel;
		m_Resources = new int[] { data.WoodMana, data.SeedMana, data.ToolMana, data.RockMana, data.CashMana };
		m_SpecialResources = new int[6];
		m_SpecialResources[(int)SpecialResourceType.Water] = data.WaterMana;
		m_Frames = new ResFrame[5];
		m_Workers = new List<Worker>();
		foreach (Worker worker in FindObjectsOfType<Worker>())
		{
			if (worker.IsPlayerCreature)
			{
				m_Workers.Add(worker);
			}
		}
		changed();
	}

	public void InitializeResource(ResourceType type, ResFrame frame)
	{
		m_Frames[(int)type] = frame;
		if (frame != null)
		{
			frame.LabelCount = m_Resources[(int)type].ToString();
		}
	}

	public int GetResource(ResourceType type)
	{
		if ((int)type < m_Resources.Length) return m_Resources[(int)type];
		if (type >= ResourceType.Water) return GetSpecialResource((SpecialResourceType)(type - ResourceType.Water));
		return 0;
	}

	public bool CheckResource(ResourceType type, int amount)
	{
		return GetResource(type) >= amount;
	}

	public void AddResource(ResourceType type, int amount)
	{
		if ((int)type >= m_Resources.Length) return;
		m_Resources[(int)type] += amount;
		changed();
	}

	/// <summary>
	/// The shortfall for each cost (costs are negative); 0 where the stock is enough.
	/// </summary>
	public int[] GetLackingResources(int[] costs)
	{
		int[] lacking = new int[Mathf.Max(costs.Length, m_Resources.Length)];
		for (int i = 0; i < costs.Length && i < m_Resources.Length; i++)
		{
			lacking[i] = Mathf.Max(0, -costs[i] - m_Resources[i]);
		}
		return lacking;
	}

	public int GetSpecialResource(SpecialResourceType type)
	{
		return m_SpecialResources[(int)type];
	}

	public void AddSpecialResource(SpecialResourceType type, int amount)
	{
		m_SpecialResources[(int)type] += amount;
		changed();
	}

	/// <summary>
	/// Flashes the frames of the resources that are short.
	/// </summary>
	public void BlinkFrames(int[] lacking)
	{
		for (int i = 0; i < m_Frames.Length && i < lacking.Length; i++)
		{
			ResFrame frame = m_Frames[i];
			if (frame != null && lacking[i] > 0)
			{
				frame.StopBlink();
				frame.StartCoroutine(frame.Blink());
			}
		}
	}

	// ---- workers ----

	/// <summary>
	/// The workers of the type that may work now; a bonus worker only while its bonus is on.
	/// </summary>
	public List<Worker> GetWorkers(HumanResourceType type)
	{
		List<Worker> result = new List<Worker>();
		foreach (Worker worker in m_Workers)
		{
			if (worker != null && worker.CreatureType == type && (!worker.IsBonusWorker || BonusMenu.AddOneWorker))
			{
				result.Add(worker);
			}
		}
		return result;
	}

	public bool CheckHumanResource(HumanResourceType type, int amount)
	{
		return GetWorkers(type).Count >= amount;
	}

	/// <summary>
	/// The creature stops counting as a worker (it stays at a power-up stand).
	/// </summary>
	public void SubtractHumanResources(CreatureBase creature)
	{
		if (m_Workers.Remove(creature as Worker))
		{
			changed();
		}
	}

	public void AddHumanResource(HumanResourceType type, Worker worker)
	{
		if (worker != null && !m_Workers.Contains(worker))
		{
			m_Workers.Add(worker);
			changed();
		}
	}

	private void changed()
	{
		for (int i = 0; i < m_Frames.Length; i++)
		{
			if (m_Frames[i] != null)
			{
				m_Frames[i].LabelCount = m_Resources[i].ToString();
			}
		}
		Singleton<EventManager>.Instance.Trigger(GameEvent.ResourceChanged, this);
	}
}
