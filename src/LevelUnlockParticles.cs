using UnityEngine;

/// <summary>
/// Particles shown over a level button (or a memorial) that has just been unlocked on the map.
/// LevelMenu plays them when the region they belong to is opened; memorial particles have no
/// region.
/// </summary>
public class LevelUnlockParticles : MonoBehaviour
{
	public Vector3 m_Offset = new Vector3(0f, 0f, -1f);

	private LevelMenu.Region m_Region;

	public LevelMenu.Region Region
	{
		get { return m_Region; }
		set { m_Region = value; }
	}

	/// <summary>
	/// Places the particles over the target.
	/// </summary>
	public GameObject Target
	{
		set
		{
			if (value != null)
			{
				transform.position = value.transform.position + m_Offset;
			}
		}
	}

	void Awake()
	{
		// Made at setup, they wait until LevelMenu plays them.
		SetActive(false);
	}

	/// <summary>
	/// Plays or stops every particle system of the object.
	/// </summary>
	public void SetActive(bool active)
	{
		foreach (ParticleSystem particles in GetComponentsInChildren<ParticleSystem>(true))
		{
			if (active)
			{
				particles.Play();
			}
			else
			{
				particles.Stop();
			}
		}
	}
}
