using UnityEngine;

/// <summary>
/// The level's water tank: its frame shows whether water is in stock, and running dry during play
/// loses the "never empty" trophy condition.
/// </summary>
public class WaterTank : MonoBehaviour
{
	private FrameAssist m_FrameAssist;

	void Awake()
	{
		m_FrameAssist = GetComponent<FrameAssist>();
	}

	void Update()
	{
		if (GameWorld.Instance == null || !GameWorld.Instance.IsLevelStarted || GameWorld.Instance.IsLevelFinished) return;
		bool empty = Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Water) <= 0;
		if (empty)
		{
			GameWorld.Instance.TrophyWatertankNeverEmpty = false;
		}
		if (m_FrameAssist != null)
		{
			m_FrameAssist.Frame = empty ? 0 : 1;
		}
	}
}
