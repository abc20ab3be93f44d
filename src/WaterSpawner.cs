using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The water source of a pump. A spawn runs for m_SpawnTime seconds with the water effect on, then
/// tells everyone registered that it has ended.
/// </summary>
public class WaterSpawner : MonoBehaviour
{
	public delegate void OnWaterSpawnEndDelegate();

	public float m_SpawnTime = 3.0f;
	public string m_SpawnSFX = "g_water_pump";

	private List<OnWaterSpawnEndDelegate> m_OnEnd = new List<OnWaterSpawnEndDelegate>();
	private List<OnWaterSpawnEndDelegate> m_OnThisEnd = new List<OnWaterSpawnEndDelegate>();
	private bool m_Spawning = false;
	private float m_EndTime;
	private ParticleSystem m_Effect;

	public bool IsSpawning
	{
		get { return m_Spawning; }
	}

	void Awake()
	{
		m_Effect = GetComponentInChildren<ParticleSystem>();
		if (m_Effect != null)
			m_Effect.Stop();
	}

	/// <summary>
	/// The delegate is called at the end of every spawn.
	/// </summary>
	public void RegisterOnWaterSpawnEndDelegate(OnWaterSpawnEndDelegate onEnd)
	{
		if (onEnd != null && !m_OnEnd.Contains(onEnd))
			m_OnEnd.Add(onEnd);
	}

	/// <summary>
	/// Starts a spawn, or starts the running one's time over; onEnd is called once, when it ends.
	/// </summary>
	public void StartSpawn(OnWaterSpawnEndDelegate onEnd)
	{
		if (onEnd != null)
			m_OnThisEnd.Add(onEnd);
		m_EndTime = Time.time + m_SpawnTime;
		if (m_Spawning)
			return;
		m_Spawning = true;
		if (m_Effect != null)
			m_Effect.Play();
		Singleton<AudioManager>.Instance.PlayFX(m_SpawnSFX, transform, 1.0f);
	}

	void Update()
	{
		if (!m_Spawning || Time.time < m_EndTime)
			return;

		m_Spawning = false;
		if (m_Effect != null)
			m_Effect.Stop();
		OnWaterSpawnEndDelegate[] once = m_OnThisEnd.ToArray();
		m_OnThisEnd.Clear();
		foreach (OnWaterSpawnEndDelegate d in once)
			d();
		foreach (OnWaterSpawnEndDelegate d in m_OnEnd.ToArray())
			d();
	}
}
