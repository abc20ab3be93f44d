using System.Collections;
using UnityEngine;

/// <summary>
/// The workers' van. From the level start it brings supplies: every m_ResgenInterval seconds one
/// of each basic resource per van level (the level sheet's VanLev), until the finish button shows.
/// </summary>
public class Van : MonoBehaviour
{
	public float m_ResgenInterval = 15f;

	private bool m_Resgen;

	public void triggerResgen()
	{
		if (m_Resgen) return;
		m_Resgen = true;
		StartCoroutine(resgen());
	}

	public void OnFinishButtonAppeared()
	{
		m_Resgen = false;
		StopAllCoroutines();
	}

	private IEnumerator resgen()
	{
		int amount = Singleton<LevelManager>.Instance.CurrentLevel.VanLev;
		while (m_Resgen && amount > 0)
		{
			yield return new WaitForSeconds(m_ResgenInterval);
			if (GameWorld.Instance == null || GameWorld.Instance.IsLevelFinished) yield break;
			int[] values = new int[] { amount, amount, amount, amount, 0 };
			IngameMenu.Instance.SpawnResourceIndicators(gameObject, values, null);
			for (int i = 0; i < 4; i++)
			{
				Singleton<ResourceManager>.Instance.AddResource((ResourceType)i, amount);
			}
		}
	}
}
