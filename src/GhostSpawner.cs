using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The home of ghosts: once the level has started it lets a ghost out every m_SpawnInterval
/// seconds (random between x and y) while it has fewer than m_MaxGhosts out and the level is under
/// its ghost limit. At the limit it waits for GhostCanRestartSpawn. It saves how many of its
/// ghosts are out, since its ghosts do not save themselves.
/// </summary>
public class GhostSpawner : StateBehaviour
{
	public GameObject m_GhostPrefab;
	public Field m_SpawnField;
	public Vector2 m_SpawnInterval = new Vector2(15f, 30f);
	public int m_MaxGhosts = 1;

	private List<Ghost> m_Ghosts = new List<Ghost>();
	private float m_NextSpawnTime = -1f;
	private bool m_WaitingForRestart = false;
	private int m_GhostsToRestore = 0;

	public override string UniqueID
	{
		get { return string.Format("{0}_{1}_{2}_ghostspawner", name, transform.position.x, transform.position.y); }
	}

	public int GhostCount
	{
		get { return m_Ghosts.Count; }
	}

	void Start()
	{
		if (m_SpawnField == null)
			m_SpawnField = Field.FindNearest(transform.position);
		Singleton<EventManager>.Instance.Bind(GameEvent.GhostCanRestartSpawn, this, (object param) => { RestartSpawn(); });
	}

	void OnDestroy()
	{
		if (Singleton<EventManager>.Instance)
			Singleton<EventManager>.Instance.Unbind(this);
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["ghosts"] = m_Ghosts.Count;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		m_GhostsToRestore = Convert.ToInt32(ctx["ghosts"]) - m_Ghosts.Count;
	}

	void Update()
	{
		GameWorld world = GameWorld.Instance;
		if (world == null || !world.IsLevelStarted || world.IsLevelFinished)
			return;

		// Ghosts that were out when the level was saved come back at once.
		if (m_GhostsToRestore > 0)
		{
			m_GhostsToRestore--;
			SpawnGhost();
			return;
		}

		if (m_WaitingForRestart)
			return;
		if (m_NextSpawnTime < 0f)
		{
			ScheduleNextSpawn();
			return;
		}
		if (Time.time < m_NextSpawnTime)
			return;

		if (world.IsGhostLimitReached())
		{
			m_WaitingForRestart = true;
			return;
		}
		if (m_Ghosts.Count < m_MaxGhosts)
			SpawnGhost();
		ScheduleNextSpawn();
	}

	/// <summary>
	/// Called by a ghost of this home when it dies.
	/// </summary>
	public void GhostKilled(Ghost ghost)
	{
		if (!m_Ghosts.Remove(ghost))
			return;
		if (GameWorld.Instance != null)
			GameWorld.Instance.OnGhostKilled();
		Destroy(ghost.gameObject);
		ScheduleNextSpawn();
	}

	private void RestartSpawn()
	{
		m_WaitingForRestart = false;
		ScheduleNextSpawn();
	}

	private void ScheduleNextSpawn()
	{
		m_NextSpawnTime = Time.time + UnityEngine.Random.Range(m_SpawnInterval.x, m_SpawnInterval.y);
	}

	private void SpawnGhost()
	{
		if (m_GhostPrefab == null || m_SpawnField == null)
			return;
		Vector3 pos = new Vector3(m_SpawnField.transform.position.x, m_SpawnField.transform.position.y, transform.position.z);
		GameObject go = Instantiate(m_GhostPrefab, pos, Quaternion.identity) as GameObject;
		Ghost ghost = go.GetComponent<Ghost>();
		ghost.Home = this;
		ghost.PlaceAt(m_SpawnField);
		ObstacleCreatureFake fake = go.GetComponent<ObstacleCreatureFake>();
		if (fake != null)
			fake.ParentField = m_SpawnField;
		m_Ghosts.Add(ghost);
		GameWorld.Instance.OnGhostSpawn();
		StartCoroutine(ReleaseGhost(ghost));
	}

	// The ghost goes on the attack once its own Start has run.
	private IEnumerator ReleaseGhost(Ghost ghost)
	{
		yield return null;
		if (ghost == null)
			yield break;
		ghost.SwitchToAttackMode();
		ghost.ResetAttackGhost();
	}
}
