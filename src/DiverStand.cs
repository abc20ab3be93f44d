using UnityEngine;

/// <summary>
/// The diver stand: yields oxygen and limits how much oxygen one action may use.
/// </summary>
public class DiverStand : Stand
{
	protected override void Awake()
	{
		base.Awake();
		GameWorld.Instance.DiverStand = this;
	}

	protected override void Produce(int amount)
	{
		int[] special = new int[6];
		special[(int)SpecialResourceType.Oxygen] = amount;
		IngameMenu.Instance.SpawnResourceIndicators(gameObject, null, special);
		Singleton<ResourceManager>.Instance.AddSpecialResource(SpecialResourceType.Oxygen, amount);
	}

	public bool CheckStandOxygenCount(int count, bool showProblem)
	{
		return CheckStandCount(count, showProblem, IngameSubtitles.SubtitleType.MaxO2);
	}
}
