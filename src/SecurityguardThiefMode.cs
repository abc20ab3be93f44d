using UnityEngine;

/// <summary>
/// A guard of a thief-mode level (tagged "ThiefModeSecurityGuards"). He watches his own field and
/// its neighbours, or the fields set in m_WatchedFields; a thief seen there is caught and sent back
/// to where he started.
/// </summary>
public class SecurityguardThiefMode : MonoBehaviour
{
	public Field m_Field;
	public Field[] m_WatchedFields = new Field[0];
	public string m_CatchSFX = "g_thief_caught";

	void Start()
	{
		if (m_Field == null)
			m_Field = Field.FindNearest(transform.position);
	}

	public bool Watches(Field field)
	{
		if (field == null)
			return false;
		if (m_WatchedFields != null && m_WatchedFields.Length > 0)
			return System.Array.IndexOf(m_WatchedFields, field) >= 0;
		if (m_Field == null)
			return false;
		if (field == m_Field)
			return true;
		foreach (Field f in m_Field.Neighbors)
		{
			if (f == field)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Catches the thief when he stands in sight.
	/// </summary>
	public void CheckCatchToleration()
	{
		GameWorld world = GameWorld.Instance;
		if (world == null || world.IsLevelFinished)
			return;
		Worker thief = world.ThiefModeWorker;
		if (thief == null || !Watches(thief.ParentField))
			return;

		world.ThiefModeTrophyCaughtCounter++;
		Singleton<AudioManager>.Instance.PlayFX(m_CatchSFX, transform, 1.0f);
		thief.PlaceAt(thief.HomeField);
		thief.setIdle();
	}
}
