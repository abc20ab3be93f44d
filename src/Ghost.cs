/*
 * Drives a ghost creature paired with a fake obstacle. The ghost starts out not alive;
 * ResetAttackGhost revives it and sends it moving at random until a fake action begins, after
 * which its next arrival puts it idle. When the fake creature arrives, SwitchToDeath plays the
 * death effect over the given work time. killYourself then updates the persistent ghost trophy
 * counter and reports the kill to the GhostSpawner on its home. Ghosts with a home are not saved
 * and are not removed when no saved state is found.
 */
using UnityEngine;
using System.Collections;

public class Ghost : ObstacleCreature {

	override public string UniqueID {
		get {
			// saving the home would save this ghost twice
			if (m_Home != null)
				return null;
			// Ghosts without a home are keyed by name and position, for example
			// "Ghost_3_4_creature" for a ghost named Ghost at x 3, y 4.
			return string.Format("{0}_{1}_{2}_creature", name, transform.position.x, transform.position.y);
		}
	}

	public bool IsAlive { 
		get { return m_IsAlive; } 
		set { m_IsAlive = value; } 
	}

	/// <summary>
	/// A fresh ghost counts as dead, both itself and on its fake obstacle, until ResetAttackGhost
	/// revives it.
	/// </summary>
	protected override void Awake(){
		base.Awake();

		m_FakeObstacle.FakeDead = true;
		m_IsAlive = false;
		IsAtHome = false;

		ChangeVisibility(true);
		m_AttackMode = false;
		m_ActingRandomly = false;
		
		_sfx.SFX = "g_ghost";
		_sfx.Interval = new Vector2(15,30);

		// Only direct children are searched. Without a child named GostParticles, death uses the
		// body animation; otherwise the particle animator stays disabled until death.
		foreach (Transform child in transform) {
			if (child.name == "GostParticles") {
				m_ParticleAnimator = child.GetComponent<Animator>();
				break;
			}
		}
		
		if (m_ParticleAnimator != null) {
			m_ParticleAnimator.enabled = false;
		}
		setAnimation ("General", "Idle", 1.0f, Random.value);
	}

	override public void StateContextNotFound() {
		// this ghost has no home
		if (m_Home != null)
			return;

		killYourself();
	}

	protected override void UpdateSpeed() {
		m_Speed = m_CreatureData.Balance.Speed;
	}

	public void SwitchToAttackMode() {
	    m_FakeObstacle.FakeDead = false;
	    // The fake obstacle takes its balance ID plus "Evil" as its subtype, so "Ghost1" becomes
	    // "Ghost1Evil".
	    m_FakeObstacle.switchSubType(m_FakeObstacle.ObjectLevelObject.BalanceID+"Evil", false, false);
		m_FakeObstacle.clearFieldLock();
	}

	public void ResetAttackGhost() {
		if (m_FakeObstacle) {
			m_FakeObstacle.FakeDead = true;
		}
		
		m_FakeObstacle.resetCreatureCounters();
		
		m_AttackMode = true;
		m_ActingRandomly = true;
		m_IsAlive = true;
		
		RandomMove(true);
	}

	/// <summary>
	/// While the ghost wanders after ResetAttackGhost, arrivals keep it moving. Once
	/// OnFakeActionStarted clears the random flag, the next arrival ends attack mode.
	/// </summary>
	public override void OnArrival(Field target) {
		base.OnArrival(target);
		if(!m_ActingRandomly)	{
			SwitchToIdle();
		}
	}

	public override void OnFakeActionStarted() {
		m_ActingRandomly = false;
	}

	public override void OnFakeCreatureArrived(float workTime = 0.0f){
		StartCoroutine(SwitchToDeath(workTime));
	}

	public override void OnFakeActionFinished() {
		Utils.SetVisible(gameObject, false);
		base.OnFakeActionFinished();
	}

	public void SwitchToIdle() {
		if (m_AttackMode)
		{
			m_AttackMode = false;
			m_ActingRandomly = false;
			setIdle();
		}
	}

	/// <summary>
	/// The total delay before killYourself is workTime plus 0.1 s, so a work time of 1.5 s gives
	/// 1.6 s.
	/// </summary>
	public IEnumerator SwitchToDeath(float workTime){
		if (m_ParticleAnimator != null){
			m_ParticleAnimator.Play("Dead");
			m_ParticleAnimator.enabled = true;
		}else{
			setAnimation ("General", "Dead", workTime, 0.0f);
		}
		
		Singleton<AudioManager>.Instance.PlayFX("g_ghost_disappear",this.transform,1.0f);
		yield return new WaitForSeconds(workTime);
		//End of animation
		if (m_ParticleAnimator != null) {
			m_ParticleAnimator.enabled = false;
		}
		yield return new WaitForSeconds(0.1f);
		killYourself();
	}
	/// <summary>
	/// Every kill adds one to the profile's ghost counter, and tiers unlock at exact counts of 1,
	/// 10 and 20. A ghost with a home needs a GhostSpawner on it, which is told of the kill.
	/// </summary>
	override protected void killYourself(){
		m_IsAlive = false;
		
		SaveData sd = Singleton<SaveManager>.Instance.ProfileData;

		sd.TrophyCEGhostsCount++;

		SocialManager sm = Singleton<SocialManager>.Instance;
		
		if (Singleton<SocialManager>.Instance.IsProgressive)
		{
			float CurrentCount = sd.TrophyCEGhostsCount;
			float MaxCount = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyCEGhost").TrophyForGold;
			float percentage = Mathf.Clamp((CurrentCount / MaxCount) * 100.0f, 0.0f, 100.0f);
			sm.ReportAchievement("trophyCEGhost", percentage, true);
		}
		Singleton<SocialManager>.Instance.ReportAchievement("trophyCEGhost", 1.0, true);

		switch(sd.TrophyCEGhostsCount)
		{
		case 1:
			sd.UnlockTrophy("trophyCEGhost", TrophyKind.LEVEL1);
			break;
		case 10:
			sd.UnlockTrophy("trophyCEGhost", TrophyKind.LEVEL2);
			break;
		case 20:
			if (!Singleton<SocialManager>.Instance.IsProgressive) {
				sm.ReportAchievement("trophyCEGhost", 100.0, true);
			}
			sd.UnlockTrophy("trophyCEGhost", TrophyKind.LEVEL3);
			break;
		}

		if (m_Home != null) {
			GhostSpawner gs = m_Home.GetComponent<GhostSpawner>();
			gs.GhostKilled(this);
		}
	}

	//private members
	private Animator m_ParticleAnimator;

	private bool m_IsAlive;
}
