using UnityEngine;

/// <summary>
/// The demolition stand: yields TNT and limits how much TNT one action may use.
/// </summary>
public class Demostand : Stand
{
	protected override void Awake()
	{
		base.Awake();
		GameWorld.Instance.Demostand = this;
	}

	protected override void Produce(int amount)
	{
		int[] special = new int[6];
		special[(int)SpecialResourceType.Tnt] = amount;
		IngameMenu.Instance.SpawnResourceIndicators(gameObject, null, special);
		Singleton<ResourceManager>.Instance.AddSpecialResource(SpecialResourceType.Tnt, amount);
	}

	public bool CheckStandTNTCount(int count, bool showProblem)
	{
		return CheckStandCount(count, showProblem, IngameSubtitles.SubtitleType.MaxTNT);
	}
}
