using UnityEngine;

/// <summary>
/// A coin to pick up with a tap: it adds its value to the coin stock (doubled under the bonus) and
/// its score, counts for the coin trophies (buoys tagged "CoinBuoy" too), and disappears.
/// </summary>
public class Coin : RaycastMonoBehavior
{
	public int m_Value = 1;
	public int m_Score = 10;

	public override int GetRaycastPriority()
	{
		return 3;
	}

	public override void OnSortedMouseUp()
	{
		if (ObjectBase.IgnoreCollisionsOnObjects || GameWorld.Instance == null || GameWorld.Instance.IsLevelFinished) return;
		Collect();
		if (m_Score != 0)
		{
			GameWorld.Instance.addToScore(m_Score);
		}
		collider2D.enabled = false;
		Destroy(gameObject);
	}

	protected virtual void Collect()
	{
		int[] special = new int[6];
		special[(int)SpecialResourceType.Coin] = m_Value;
		// Doubled in place under the double-coins bonus.
		IngameMenu.Instance.SpawnResourceIndicators(gameObject, null, special);
		Singleton<ResourceManager>.Instance.AddSpecialResource(SpecialResourceType.Coin, special[(int)SpecialResourceType.Coin]);
		GameWorld.Instance.TrophyCoinsCollected++;
		if (CompareTag("CoinBuoy"))
		{
			GameWorld.Instance.TrophyCoinsBuoyCollected++;
		}
	}
}
