using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level object that workers act on. A tap checks access, workers and resources, pays, and chains
/// the object; ChainManager sends free workers to its field, and once the needed workers have
/// arrived the work runs for the balance's WorkTime and ends in OnActionFinish.
/// Frame 0 is the "dead" look (actionable), getLivingFrame() the look after the action.
/// </summary>
public class ObjectBase : StateBehaviour
{
	private const float WORK_TIME = 2f;

	private static bool m_IgnoreCollisionsOnObjects = false;

	/// <summary>
	/// World input is off while menus are open.
	/// </summary>
	public static bool IgnoreCollisionsOnObjects
	{
		get { return m_IgnoreCollisionsOnObjects; }
		set { m_IgnoreCollisionsOnObjects = value; }
	}

	protected Collider2D m_Collider2D;
	protected GameObject m_ChainTick;
	protected Field m_ParentField;
	protected FrameAssist m_FrameAssist;
	protected LevelObject m_LevelObject;
	protected Dictionary<HumanResourceType, int> m_CreatureTypesList = new Dictionary<HumanResourceType, int>();
	protected int m_HasWater;
	protected List<CreatureBase> m_CreaturesArrivedTable = new List<CreatureBase>();
	protected int m_CreaturesArrived;
	protected int m_CreaturesNeeded;
	protected int[] m_CustomObjectCosts;

	private List<CreatureBase> m_CreaturesSent = new List<CreatureBase>();
	private FrameAssist m_Overlay;
	private ObstacleCreature m_Creature;
	private bool m_Chained;
	private int[] m_PaidCosts;
	private int[] m_PaidSpecialCosts;

	public bool IsReachable
	{
		get { return m_ParentField != null && m_ParentField.IsReachable; }
	}

	public bool AllowActionWhenNotReachable { get; set; }
	public bool SetIndicatorRed { get; set; }
	public bool IndicatorValuesSet { get; set; }
	public float IndicatorWidth { get; set; }
	public Vector3 IndicatorPosition { get; set; }
	public bool IsAttacked { get; set; }

	/// <summary>
	/// True while the object waits in the chain for its workers; its chain tick shows meanwhile.
	/// </summary>
	public bool Chained
	{
		get { return m_Chained; }
		set
		{
			m_Chained = value;
			if (value)
			{
				Singleton<ChainManager>.Instance.Add(this);
				if (m_ChainTick == null && IngameMenu.Instance != null && IngameMenu.Instance.m_ChainTickPrefab != null)
				{
					m_ChainTick = Instantiate(IngameMenu.Instance.m_ChainTickPrefab, transform.position, Quaternion.identity) as GameObject;
					SwitchChainTick();
				}
			}
			else
			{
				Singleton<ChainManager>.Instance.Remove(this);
				if (m_ChainTick != null)
				{
					Destroy(m_ChainTick);
					m_ChainTick = null;
				}
			}
		}
	}

	public Vector2 Size
	{
		get
		{
			if (m_Collider2D != null) return m_Collider2D.bounds.size;
			return renderer != null ? (Vector2)renderer.bounds.size : Vector2.zero;
		}
	}

	public int HasWater
	{
		get { return m_HasWater; }
	}

	public LevelObject ObjectLevelObject
	{
		get { return m_LevelObject; }
	}

	public Field ParentField
	{
		get { return m_ParentField; }
		set { m_ParentField = value; }
	}

	public override string UniqueID
	{
		get { return string.Format("{0}_{1}_{2}_object", name, transform.position.x, transform.position.y); }
	}

	protected virtual void Awake()
	{
		m_Collider2D = collider2D;
		m_FrameAssist = GetComponent<FrameAssist>();
		m_LevelObject = GetComponent<LevelObject>();
		m_Creature = GetComponent<ObstacleCreature>();
		Transform overlay = transform.FindChild("overlay");
		if (overlay != null)
		{
			m_Overlay = overlay.GetComponent<FrameAssist>();
		}

		// The object stands on the nearest field of the grid.
		float best = float.MaxValue;
		foreach (Field f in FindObjectsOfType<Field>())
		{
			float d = Vector2.Distance(f.transform.position, transform.position);
			if (d < best)
			{
				best = d;
				m_ParentField = f;
			}
		}
	}

	protected virtual void Start()
	{
		readCreatureTypes();
		resetCreatureCounters();
	}

	void OnDestroy()
	{
		if (m_ChainTick != null)
		{
			Destroy(m_ChainTick);
		}
	}

	public override void Save(StateContext ctx)
	{
		base.Save(ctx);
		ctx["frame"] = m_FrameAssist != null ? m_FrameAssist.Frame : 0;
		ctx["balanceId"] = m_LevelObject != null ? m_LevelObject.BalanceID : string.Empty;
		ctx["hasWater"] = m_HasWater;
	}

	public override void Load(StateContext ctx)
	{
		base.Load(ctx);
		SetFrame(System.Convert.ToInt32(ctx["frame"]));
		string id = (string)ctx["balanceId"];
		if (!string.IsNullOrEmpty(id))
		{
			switchSubType(id, true);
		}
		m_HasWater = System.Convert.ToInt32(ctx["hasWater"]);
	}

	/// <summary>
	/// A resumed level starts its goals from zero: an object saved as finished counts again.
	/// </summary>
	public override void Postload()
	{
		if (!isDead())
		{
			CheckGoals();
		}
	}

	// ---- state ----

	/// <summary>
	/// True while an action can be taken on the object (it still shows its "dead" frame 0).
	/// </summary>
	public virtual bool isDead()
	{
		return m_FrameAssist == null || m_FrameAssist.GetFrameForIsDead() == 0;
	}

	/// <summary>
	/// Creatures may walk over the object once it has been cleared.
	/// </summary>
	public virtual bool isRunThrough()
	{
		return !isDead();
	}

	public virtual bool IgnoreGoal()
	{
		return false;
	}

	public virtual bool IsDamageable()
	{
		return !isDead();
	}

	protected void SetFrame(int frame)
	{
		if (m_FrameAssist != null)
		{
			m_FrameAssist.Frame = frame;
		}
	}

	protected void makeDead()
	{
		SetFrame(0);
		if (m_Overlay != null)
		{
			m_Overlay.Frame = 0;
		}
	}

	protected void makeAlive()
	{
		SetFrame(getLivingFrame());
		if (m_Overlay != null)
		{
			m_Overlay.Frame = getLivingOverlayFrame();
		}
	}

	protected virtual int getLivingFrame()
	{
		return 1;
	}

	protected virtual int getLivingOverlayFrame()
	{
		return getLivingFrame();
	}

	/// <summary>
	/// Water still to be brought; 0 when m_HasWater reaches the balance's (negative) Water cost.
	/// </summary>
	protected int getRemainingWaterCost()
	{
		BalanceManager.ObjectData od = m_LevelObject != null ? m_LevelObject.Balance : null;
		if (od == null) return 0;
		return Mathf.Max(0, -od.Water - m_HasWater);
	}

	/// <summary>
	/// Changes the balance entry; resetCounters also forgets the workers counted so far.
	/// keepCreatureTypes keeps the workers asked for by the old entry.
	/// </summary>
	public void switchSubType(string balanceId, bool resetCounters, bool keepCreatureTypes = false)
	{
		if (m_LevelObject == null) return;
		m_LevelObject.BalanceID = balanceId;
		if (!keepCreatureTypes)
		{
			readCreatureTypes();
		}
		if (resetCounters)
		{
			resetCreatureCounters();
		}
	}

	private void readCreatureTypes()
	{
		m_CreatureTypesList = new Dictionary<HumanResourceType, int>();
		BalanceManager.ObjectData od = m_LevelObject != null ? m_LevelObject.Balance : null;
		if (od != null)
		{
			m_CreatureTypesList = new Dictionary<HumanResourceType, int>(od.Creatures);
		}
	}

	public void resetCreatureCounters()
	{
		m_CreaturesSent.Clear();
		m_CreaturesArrivedTable.Clear();
		m_CreaturesArrived = 0;
		m_CreaturesNeeded = 0;
		foreach (int count in getCreatureTypesList().Values)
		{
			m_CreaturesNeeded += count;
		}
	}

	// ---- costs ----

	/// <summary>
	/// Wood, Seed, Tool, Rock, Cash: negative is a cost, positive a gain.
	/// </summary>
	public virtual int[] getObjectCosts()
	{
		if (m_CustomObjectCosts != null) return (int[])m_CustomObjectCosts.Clone();
		BalanceManager.ObjectData od = m_LevelObject != null ? m_LevelObject.Balance : null;
		if (od == null) return new int[5];
		return (int[])od.Costs.Clone();
	}

	/// <summary>
	/// Indexed by SpecialResourceType: Water, Time, Coin, Mana, Tnt, Oxygen.
	/// </summary>
	public virtual int[] getObjectSpecialCosts()
	{
		BalanceManager.ObjectData od = m_LevelObject != null ? m_LevelObject.Balance : null;
		if (od == null) return new int[6];
		return (int[])od.SpecialCosts.Clone();
	}

	public virtual Dictionary<HumanResourceType, int> getCreatureTypesList()
	{
		return m_CreatureTypesList;
	}

	public virtual string getObjectWorkAnimation()
	{
		BalanceManager.ObjectData od = m_LevelObject != null ? m_LevelObject.Balance : null;
		return od != null && !string.IsNullOrEmpty(od.WorkAnim) ? od.WorkAnim : "Work";
	}

	public bool hasEnoughHumanResorces()
	{
		ResourceManager rm = Singleton<ResourceManager>.Instance;
		foreach (KeyValuePair<HumanResourceType, int> kv in getCreatureTypesList())
		{
			if (!rm.CheckHumanResource(kv.Key, kv.Value)) return false;
		}
		return true;
	}

	public bool canAffordAction(bool showProblem)
	{
		int[] lacking = Singleton<ResourceManager>.Instance.GetLackingResources(getObjectCosts());
		foreach (int l in lacking)
		{
			if (l > 0)
			{
				if (showProblem)
				{
					IngameMenu.Instance.showSubtitleWithResources(this, IngameSubtitles.SubtitleType.NoAll);
					Singleton<ResourceManager>.Instance.BlinkFrames(lacking);
				}
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Water, mana, TNT and oxygen must be in stock; TNT and oxygen also within what the level's
	/// demolition and diver stands can handle.
	/// </summary>
	public bool canAffordActionSpecial(bool showProblem)
	{
		ResourceManager rm = Singleton<ResourceManager>.Instance;
		int[] special = getObjectSpecialCosts();
		IngameSubtitles.SubtitleType problem = IngameSubtitles.SubtitleType.None;
		if (special[(int)SpecialResourceType.Tnt] < 0)
		{
			if (GameWorld.Instance.Demostand != null && !GameWorld.Instance.Demostand.CheckStandTNTCount(special[(int)SpecialResourceType.Tnt], false))
				problem = IngameSubtitles.SubtitleType.MaxTNT;
			else if (-special[(int)SpecialResourceType.Tnt] > rm.GetSpecialResource(SpecialResourceType.Tnt))
				problem = IngameSubtitles.SubtitleType.NoTNT;
		}
		if (problem == IngameSubtitles.SubtitleType.None && special[(int)SpecialResourceType.Oxygen] < 0)
		{
			if (GameWorld.Instance.DiverStand != null && !GameWorld.Instance.DiverStand.CheckStandOxygenCount(special[(int)SpecialResourceType.Oxygen], false))
				problem = IngameSubtitles.SubtitleType.MaxO2;
			else if (-special[(int)SpecialResourceType.Oxygen] > rm.GetSpecialResource(SpecialResourceType.Oxygen))
				problem = IngameSubtitles.SubtitleType.NoO2;
		}
		bool noWater = -special[(int)SpecialResourceType.Water] > rm.GetSpecialResource(SpecialResourceType.Water);
		if (problem == IngameSubtitles.SubtitleType.None && (noWater || -special[(int)SpecialResourceType.Mana] > rm.GetSpecialResource(SpecialResourceType.Mana)))
			problem = IngameSubtitles.SubtitleType.NoAll;

		// A water, TNT or oxygen shortfall shows the amount missing beside the banner's text.
		if ((problem == IngameSubtitles.SubtitleType.NoTNT || problem == IngameSubtitles.SubtitleType.NoO2 || (problem == IngameSubtitles.SubtitleType.NoAll && noWater)) && showProblem)
		{
			IngameMenu.Instance.showSubtitleWithResources(this, problem);
		}
		else if (problem != IngameSubtitles.SubtitleType.None && showProblem)
		{
			IngameMenu.Instance.showSubtitle(problem);
		}
		return problem == IngameSubtitles.SubtitleType.None;
	}

	public bool areAnyCreaturesSent()
	{
		return m_CreaturesSent.Count > 0 || m_CreaturesArrived > 0;
	}

	/// <summary>
	/// How many more workers of the type the object still waits for (ChainManager).
	/// </summary>
	public int GetMissingCreatures(HumanResourceType type)
	{
		int needed;
		if (!getCreatureTypesList().TryGetValue(type, out needed)) return 0;
		foreach (CreatureBase c in m_CreaturesSent)
		{
			Worker w = c as Worker;
			if (w != null && w.CreatureType == type) needed--;
		}
		foreach (CreatureBase c in m_CreaturesArrivedTable)
		{
			Worker w = c as Worker;
			if (w != null && w.CreatureType == type) needed--;
		}
		return needed;
	}

	/// <summary>
	/// ChainManager sent the creature here; it counts once it arrives.
	/// </summary>
	public void OnCreatureSent(CreatureBase creature)
	{
		m_CreaturesSent.Add(creature);
	}

	/// <summary>
	/// A sent creature has reached the object's field (ChainManager).
	/// </summary>
	public void OnCreatureReached(CreatureBase creature)
	{
		m_CreaturesSent.Remove(creature);
		OnCreatureArrived(creature);
	}

	// ---- input ----

	public override int GetRaycastPriority()
	{
		if (!isDead()) return 0;
		if (!IsReachable && !AllowActionWhenNotReachable) return 1;
		if (!hasEnoughHumanResorces() || !canAffordAction(false)) return 1;
		return 2;
	}

	public override void OnSortedMouseEnter()
	{
		if (IgnoreCollisionsOnObjects || IngameMenu.Instance == null) return;
		IngameMenu.Instance.Tooltip.Target = this;
		IngameMenu.Instance.Indicator.Target = this;
	}

	public override void OnSortedMouseExit()
	{
		if (IngameMenu.Instance == null) return;
		IngameMenu.Instance.Tooltip.Target = null;
		IngameMenu.Instance.Indicator.Target = null;
	}

	/// <summary>
	/// A tap: checks that the object can be acted on now, then schedules the action.
	/// </summary>
	public override void OnSortedMouseUp()
	{
		if (IgnoreCollisionsOnObjects || GameWorld.Instance == null || GameWorld.Instance.IsLevelFinished) return;
		if (!isDead())
		{
			ShowInactiveChoiceMenu();
			return;
		}
		if (Chained || areAnyCreaturesSent())
		{
			IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.Busy);
			return;
		}
		BalanceManager.ObjectData od = m_LevelObject != null ? m_LevelObject.Balance : null;
		if (od != null && od.SpecialTag == "cantOpen")
		{
			IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.CantOpen);
			StartCoroutine(startGlowEvent());
			return;
		}
		if (!IsReachable && !AllowActionWhenNotReachable)
		{
			IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.NoAcess);
			if (PathIndicator.Instance != null) PathIndicator.Instance.BlinkTo(Field.FindHome(), m_ParentField);
			return;
		}
		if (!hasEnoughHumanResorces())
		{
			IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.NoActors);
			return;
		}
		scheduleAction();
	}

	protected virtual void ShowInactiveChoiceMenu()
	{
	}

	/// <summary>
	/// Pays the costs and chains the object for its workers.
	/// </summary>
	protected virtual void scheduleAction()
	{
		if (!canAffordAction(true) || !canAffordActionSpecial(true)) return;

		m_PaidCosts = getObjectCosts();
		m_PaidSpecialCosts = getObjectSpecialCosts();
		pay(-1);
		IngameMenu.Instance.SpawnResourceIndicators(gameObject, m_PaidCosts, (int[])m_PaidSpecialCosts.Clone(), false, false);

		resetCreatureCounters();
		if (m_CreaturesNeeded == 0)
		{
			StartCoroutine(work());
			return;
		}
		Chained = true;
	}

	/// <summary>
	/// Takes the paid costs from stock (sign -1) or gives them back (sign +1). Time is charged when
	/// the work ends, so it is not taken here.
	/// </summary>
	private void pay(int sign)
	{
		ResourceManager rm = Singleton<ResourceManager>.Instance;
		for (int i = 0; i < m_PaidCosts.Length && i < 5; i++)
		{
			if (m_PaidCosts[i] < 0) rm.AddResource((ResourceType)i, -sign * m_PaidCosts[i]);
		}
		for (int i = (int)SpecialResourceType.Water; i < m_PaidSpecialCosts.Length; i++)
		{
			if (i != (int)SpecialResourceType.Time && m_PaidSpecialCosts[i] < 0) rm.AddSpecialResource((SpecialResourceType)i, -sign * m_PaidSpecialCosts[i]);
		}
	}

	/// <summary>
	/// Undoes a chained action whose work has not started yet (ChainManager).
	/// </summary>
	public void CancelAction()
	{
		foreach (CreatureBase c in m_CreaturesSent)
		{
			Singleton<ChainManager>.Instance.Release(c);
		}
		foreach (CreatureBase c in m_CreaturesArrivedTable)
		{
			Singleton<ChainManager>.Instance.Release(c);
		}
		Chained = false;
		if (m_PaidCosts != null)
		{
			pay(1);
			m_PaidCosts = null;
		}
		resetCreatureCounters();
	}

	// ---- work ----

	public virtual void OnCreatureArrived(CreatureBase creature)
	{
		if (!creature.IsPlayerCreature)
		{
			if (m_Creature != null) m_Creature.OnNonPlayerCreatureArrived();
			return;
		}
		m_CreaturesArrivedTable.Add(creature);
		m_CreaturesArrived++;
		creature.setAnimation(getObjectWorkAnimation());
		if (m_Creature != null) m_Creature.OnFakeCreatureArrived(getWorkTime());

		if (m_CreaturesArrived == m_CreaturesNeeded)
		{
			Chained = false;
			StartCoroutine(work());
		}
		else if (m_CreaturesArrived > m_CreaturesNeeded)
		{
			Debug.LogError("ObjectBase::OnCreatureArrived ERROR: More actors arrived than needed!");
		}
	}

	/// <summary>
	/// Seconds the workers spend on the job once all have arrived.
	/// </summary>
	private float getWorkTime()
	{
		return WORK_TIME;
	}

	private IEnumerator work()
	{
		if (m_Creature != null) m_Creature.OnFakeActionStarted();
		BalanceManager.ObjectData od = m_LevelObject != null ? m_LevelObject.Balance : null;
		if (od != null && od.Score != 0)
		{
			GameWorld.Instance.addToScore(od.Score);
		}
		float time = getWorkTime();
		if (time > 0f && IngameMenu.Instance.m_ProgressBarPrefab != null)
		{
			GameObject bar = Instantiate(IngameMenu.Instance.m_ProgressBarPrefab) as GameObject;
			bar.GetComponent<ProgressBar>().ActivateProgressBar(transform.position, time, this is Stand, false);
		}
		yield return new WaitForSeconds(time);
		OnActionFinish();
	}

	/// <summary>
	/// The work is done: the workers are free, the object comes alive, gains go to stock and the
	/// goals count the object.
	/// </summary>
	protected virtual void OnActionFinish()
	{
		foreach (CreatureBase c in m_CreaturesArrivedTable)
		{
			Singleton<ChainManager>.Instance.Release(c);
		}
		m_PaidCosts = null;

		int remainingWater = getRemainingWaterCost();
		if (remainingWater > 0)
		{
			m_HasWater += Mathf.Min(remainingWater, Mathf.Max(1, m_CreaturesArrived));
		}
		if (getRemainingWaterCost() == 0)
		{
			makeAlive();
		}

		int[] gains = getObjectCosts();
		int[] specialGains = getObjectSpecialCosts();
		specialGains[(int)SpecialResourceType.Water] = 0;
		// SpawnResourceIndicators doubles the coins in place under the double-coins bonus.
		IngameMenu.Instance.SpawnResourceIndicators(gameObject, gains, specialGains);
		ResourceManager rm = Singleton<ResourceManager>.Instance;
		for (int i = 0; i < gains.Length && i < 5; i++)
		{
			if (gains[i] > 0) rm.AddResource((ResourceType)i, gains[i] + (BonusMenu.AddOneRes ? 1 : 0));
		}
		for (int i = (int)SpecialResourceType.Time; i < specialGains.Length; i++)
		{
			if (i == (int)SpecialResourceType.Time && specialGains[i] != 0) GameWorld.Instance.ModifyTime(specialGains[i]);
			else if (specialGains[i] > 0) rm.AddSpecialResource((SpecialResourceType)i, specialGains[i]);
		}

		if (m_Creature != null) m_Creature.OnFakeActionFinished();
		resetCreatureCounters();

		// An object still waiting for water is not done yet.
		if (getRemainingWaterCost() == 0)
		{
			CheckGoals();
		}
	}

	/// <summary>
	/// Counts the finished object for the level's goals.
	/// </summary>
	public virtual void CheckGoals()
	{
		Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, this);
	}

	public virtual void OnFixAllButtonPressed()
	{
		if (!isDead() || Chained || areAnyCreaturesSent()) return;
		BalanceManager.ObjectData od = m_LevelObject != null ? m_LevelObject.Balance : null;
		if (od != null && od.Score != 0)
		{
			GameWorld.Instance.addToScore(od.Score);
		}
		OnActionFinish();
	}

	// ---- damage ----

	public virtual void BeforeDamageMe()
	{
	}

	/// <summary>
	/// The object falls back to its actionable state; waiting or working creatures are let go.
	/// </summary>
	public virtual void DamageMe()
	{
		foreach (CreatureBase c in m_CreaturesArrivedTable)
		{
			Singleton<ChainManager>.Instance.Release(c);
		}
		foreach (CreatureBase c in m_CreaturesSent)
		{
			Singleton<ChainManager>.Instance.Release(c);
		}
		StopAllCoroutines();
		Chained = false;
		makeDead();
		resetCreatureCounters();
	}

	// ---- looks ----

	/// <summary>
	/// The chain tick shows a second frame while ghosts scare the workers.
	/// </summary>
	public void SwitchChainTick()
	{
		if (m_ChainTick == null) return;
		FrameAssist fa = m_ChainTick.GetComponent<FrameAssist>();
		if (fa != null)
		{
			fa.Frame = GameWorld.Instance != null && GameWorld.Instance.IsScaredMode ? 1 : 0;
		}
	}

	protected IEnumerator startGlowEvent()
	{
		SpriteRenderer sr = renderer as SpriteRenderer;
		if (sr == null) yield break;
		Color color = sr.color;
		for (int i = 0; i < 3; i++)
		{
			sr.color = new Color(1f, 1f, 0.5f, color.a);
			yield return new WaitForSeconds(0.15f);
			sr.color = color;
			yield return new WaitForSeconds(0.15f);
		}
	}
}
