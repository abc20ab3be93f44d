/// <summary>
/// A cash statue: picked up like a coin, it gives cash instead and is no coin for the trophies.
/// </summary>
public class CashStatue : Coin
{
	protected override void Collect()
	{
		int[] values = new int[5];
		values[(int)ResourceType.Cash] = m_Value;
		IngameMenu.Instance.SpawnResourceIndicators(gameObject, values, null);
		Singleton<ResourceManager>.Instance.AddResource(ResourceType.Cash, m_Value);
	}
}
