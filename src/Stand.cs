using System.Collections;
using UnityEngine;

/// <summary>
/// A resource stand: built and upgraded by workers up to the level the level data allows for its
/// kind, it then yields its resource every m_ProductionTime seconds, one per level plus any boost.
/// </summary>
public class Stand : LevelingObstacle
{
	/// <summary>
	/// Wood, Seed, Tool, Rock, Cash, Water, Worker, General or Blank (the level sheet's *StandLev).
	/// </summary>
	public string m_StandKind = "Wood";
	public ResourceType m_ResourceType = ResourceType.Wood;
	public float m_ProductionTime = 10f;

	protected override void Start()
	{
		m_maxLevel = getMaxLevel();
		base.Start();
		m_maxLevel = getMaxLevel();
		setLevel(m_level, true);
		StartCoroutine(produce());
	}

	private int getMaxLevel()
	{
		LevelManager.LevelData data = Singleton<LevelManager>.Instance.CurrentLevel;
		switch (m_StandKind)
		{
			case "Wood": return data.WoodStandLev;
			case "Seed": return data.SeedStandLev;
			case "Tool": return data.ToolStandLev;
			case "Rock": return data.RockStandLev;
			case "Cash": return data.CashStandLev;
			case "Water": return data.WaterStandLev;
			case "Worker": return data.WorkerStandLev;
			case "Blank": return data.BlankStandLev;
		}
		return data.GeneralStandLev;
	}

	protected override void setLevel(int level, bool init)
	{
		base.setLevel(level, init);
		if (!init && GameWorld.Instance != null)
		{
			if (level == 1) GameWorld.Instance.TrophyStandCount++;
			if (level == 4) GameWorld.Instance.TrophyStandLevelFourCount++;
		}
	}

	private IEnumerator produce()
	{
		while (true)
		{
			yield return new WaitForSeconds(m_ProductionTime);
			if (m_level > 0 && GameWorld.Instance != null && GameWorld.Instance.IsLevelStarted && !GameWorld.Instance.IsLevelFinished)
			{
				Produce(m_level + CurrentBoost);
			}
		}
	}

	/// <summary>
	/// Adds the stand's yield to the stock and shows it over the stand.
	/// </summary>
	protected virtual void Produce(int amount)
	{
		if (m_ResourceType == ResourceType.Water)
		{
			Singleton<ResourceManager>.Instance.AddSpecialResource(SpecialResourceType.Water, amount);
			return;
		}
		if ((int)m_ResourceType > (int)ResourceType.Cash) return;
		int[] values = new int[5];
		values[(int)m_ResourceType] = amount;
		IngameMenu.Instance.SpawnResourceIndicators(gameObject, values, null);
		Singleton<ResourceManager>.Instance.AddResource(m_ResourceType, amount);
	}

	/// <summary>
	/// Shared by the TNT and oxygen stands: a cost (negative count) must stay within what the
	/// stand's level and boost can handle.
	/// </summary>
	protected bool CheckStandCount(int count, bool showProblem, IngameSubtitles.SubtitleType problem)
	{
		bool ok = -count <= m_level + CurrentBoost;
		if (!ok && showProblem)
		{
			IngameMenu.Instance.showSubtitle(problem);
		}
		return ok;
	}
}
