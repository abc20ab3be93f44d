using UnityEngine;
using System.Collections;

/// <summary>
/// Where burglars enter the level. From the start of the level it lets a burglar in every
/// m_SpawnInterval seconds (random between x and y) while the level is under its burglar and
/// vandal limits; at a limit it waits for BurglarCanRestartSpawn or VandalCanRestartSpawn. Every
/// burglar counts as a vandal too, since he damages what he reaches.
/// </summary>
public class BurglarSpawner : MonoBehaviour
{
	public GameObject m_BurglarPrefab;
	public Field m_SpawnField;
	public Vector2 m_SpawnInterval = new Vector2(20f, 40f);

	private bool m_Running = false;
	private float m_NextSpawnTime = -1f;

	public Field SpawnField
	{
		get { return m_SpawnField; }
	}

	void Start()
	{
		if (m_SpawnField == null)
			m_SpawnField = Field.FindNearest(transform.position);
		EventManager em = Singleton<EventManager>.Instance;
		em.Bind(GameEvent.BurglarCanRestartSpawn, this, (object param) => { RestartSpawn(); });
		em.Bind(GameEvent.VandalCanRestartSpawn, this, (object param) => { RestartSpawn(); });
	}

	void OnDestroy()
	{
		if (Singleton<EventManager>.Instance)
			Singleton<EventManager>.Instance.Unbind(this);
	}

	void Update()
	{
		GameWorld world = GameWorld.Instance;
		if (!m_Running || world == null || world.IsLevelFinished || Time.time < m_NextSpawnTime)
			return;

		if (world.IsBurglarLimitReached() || world.IsVandalLimitReached())
		{
			m_Running = false;
			return;
		}
		SpawnBurglar();
		ScheduleNextSpawn();
	}

	/// <summary>
	/// Called by a burglar of this spawner when he is caught or has left the level.
	/// </summary>
	public void BurglarKilled(Burglar burglar)
	{
		GameWorld world = GameWorld.Instance;
		if (world == null)
			return;
		world.OnBurglarKilled();
		world.OnVandalKilled();
	}

	private void RestartSpawn()
	{
		if (m_Running)
			return;
		m_Running = true;
		ScheduleNextSpawn();
	}

	private void ScheduleNextSpawn()
	{
		m_NextSpawnTime = Time.time + Random.Range(m_SpawnInterval.x, m_SpawnInterval.y);
	}

	private void SpawnBurglar()
	{
		if (m_BurglarPrefab == null || m_SpawnField == null)
			return;
		Vector3 pos = new Vector3(m_SpawnField.transform.position.x, m_SpawnField.transform.position.y, transform.position.z);
		GameObject go = Instantiate(m_BurglarPrefab, pos, Quaternion.identity) as GameObject;
		Burglar burglar = go.GetComponent<Burglar>();
		burglar.Spawner = this;
		burglar.PlaceAt(m_SpawnField);
		ObstacleCreatureFake fake = go.GetComponent<ObstacleCreatureFake>();
		if (fake != null)
			fake.ParentField = m_SpawnField;
		GameWorld.Instance.OnBurglarSpawn();
		GameWorld.Instance.OnVandalSpawn();
	}
}
