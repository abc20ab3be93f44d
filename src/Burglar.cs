using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A burglar: he walks to a random object that can be damaged, damages it, takes m_StealScore off
/// the score and runs back out where he came in. Workers sent to him (through his fake obstacle)
/// catch him. With nothing to damage he roams until a random action makes him look again.
/// </summary>
public class Burglar : ObstacleCreature
{
	/// <summary>
	/// Objects damaged by burglars on this level; GameWorld clears it when the level ends.
	/// </summary>
	public static int BURGLAR_STEAL_ON_LEVEL = 0;

	public int m_StealScore = 100;
	public string m_StealSFX = "g_burglar_steal";
	public string m_CaughtSFX = "g_burglar_caught";

	private BurglarSpawner m_Spawner = null;
	private ObjectBase m_Victim = null;
	private bool m_Leaving = false;
	private bool m_Caught = false;
	private bool m_Gone = false;

	public BurglarSpawner Spawner
	{
		get { return m_Spawner; }
		set { m_Spawner = value; }
	}

	public ObjectBase Victim
	{
		get { return m_Victim; }
	}

	protected override void Awake()
	{
		base.Awake();
		// He can be tapped (and workers sent to him) while he is about.
		m_FakeObstacle.FakeDead = true;
	}

	protected override void Start()
	{
		base.Start();
		if (m_FakeObstacle.ParentField == null)
			m_FakeObstacle.ParentField = m_ParentField;
		m_FakeObstacle.clearFieldLock();
		GoSteal();
	}

	/// <summary>
	/// Heads for a random damageable object, or roams when there is none.
	/// </summary>
	public void GoSteal()
	{
		if (m_Caught || m_Leaving)
			return;
		List<ObjectBase> victims = new List<ObjectBase>();
		foreach (ObjectBase obj in FindObjectsOfType<ObjectBase>())
		{
			if (obj is ObstacleCreatureFake || obj.ParentField == null || !obj.IsDamageable())
				continue;
			victims.Add(obj);
		}
		while (victims.Count > 0)
		{
			ObjectBase victim = victims[Random.Range(0, victims.Count)];
			victims.Remove(victim);
			if (Singleton<PathfindingManager>.Instance.FindPath(m_ParentField, victim.ParentField, this) == null)
				continue;
			m_Victim = victim;
			m_ActingRandomly = false;
			Goto_simple(victim.ParentField);
			return;
		}
		m_Victim = null;
		m_ActingRandomly = true;
		RandomMove(true);
	}

	public override void PerformAIAction(string action)
	{
		GoSteal();
	}

	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		if (m_Caught)
			return;

		if (m_Leaving)
		{
			if (target == ExitField)
				killYourself();
			return;
		}
		if (m_Victim != null && target == m_Victim.ParentField)
		{
			Steal();
		}
	}

	public override void OnFakeActionStarted()
	{
		// Workers have got hold of him: he stops where he is.
		m_ActingRandomly = false;
		StopWalking();
		setIdle();
	}

	public override void OnFakeCreatureArrived(float workTime = 0.0f)
	{
		if (m_Caught)
			return;
		m_Caught = true;
		m_ActingRandomly = false;
		StopWalking();
		StartCoroutine(SwitchToCaught(workTime));
	}

	public override void OnNonPlayerCreatureArrived()
	{
		m_FakeObstacle.clearFieldLock();
	}

	protected override void killYourself()
	{
		if (m_Gone)
			return;
		m_Gone = true;
		if (m_Spawner != null)
			m_Spawner.BurglarKilled(this);
		base.killYourself();
	}

	private Field ExitField
	{
		get { return m_Spawner != null && m_Spawner.SpawnField != null ? m_Spawner.SpawnField : m_HomeField; }
	}

	private void Steal()
	{
		ObjectBase victim = m_Victim;
		m_Victim = null;
		if (victim.IsDamageable())
		{
			victim.BeforeDamageMe();
			victim.DamageMe();
			BURGLAR_STEAL_ON_LEVEL++;
			GameWorld.Instance.TrophyBurglarsNothingDestroyed = false;
			GameWorld.Instance.subtractFromScore(m_StealScore);
			Singleton<AudioManager>.Instance.PlayFX(m_StealSFX, transform, 1.0f);
		}

		// Off he goes, out the way he came.
		m_Leaving = true;
		if (ExitField == null || ExitField == m_ParentField)
		{
			killYourself();
			return;
		}
		setAnimation("Run");
		Goto_simple(ExitField);
		// No way out: he slips away where he stands.
		if (!Busy)
			killYourself();
	}

	private IEnumerator SwitchToCaught(float workTime)
	{
		setAnimation("General", "Dead", workTime, 0.0f);
		Singleton<AudioManager>.Instance.PlayFX(m_CaughtSFX, transform, 1.0f);
		yield return new WaitForSeconds(workTime);
		yield return new WaitForSeconds(0.1f);
		killYourself();
	}
}
