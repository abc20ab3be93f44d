using UnityEngine;

/// <summary>
/// Names the balance entry of a level object. The id starts as set in the scene and is changed by
/// ObjectBase.switchSubType (pier levels, water plants, evil ghosts).
/// </summary>
public class LevelObject : MonoBehaviour
{
	public string m_BalanceID;

	public string BalanceID
	{
		get { return m_BalanceID; }
		set { m_BalanceID = value; }
	}

	public BalanceManager.ObjectData Balance
	{
		get { return Singleton<BalanceManager>.Instance.GetObjectData(m_BalanceID); }
	}
}
