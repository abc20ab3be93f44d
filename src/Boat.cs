using UnityEngine;

/// <summary>
/// A boat moored at a pier; hidden until the pier level that brings it. Once it is in play, an
/// object on the boat may be acted on even though no field path leads onto the water.
/// </summary>
public class Boat : MonoBehaviour
{
	private bool m_Spawned;

	void Awake()
	{
		if (!m_Spawned)
		{
			Utils.SetVisible(gameObject, false);
		}
	}

	public bool isSpawned()
	{
		return m_Spawned;
	}

	public void spawnBoat(bool dontMakeReachable)
	{
		m_Spawned = true;
		Utils.SetVisible(gameObject, true);
		ObjectBase obj = GetComponent<ObjectBase>();
		if (obj != null && !dontMakeReachable)
		{
			obj.AllowActionWhenNotReachable = true;
		}
	}
}
