using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base of everything that walks the Field grid: workers, water guys and the enemy creatures. A
/// creature walks the path from PathfindingManager field by field at m_Speed, then arrives: first
/// OnArrival(field), then the target object's OnCreatureArrived(this) when it was sent to one.
/// </summary>
public class CreatureBase : StateBehaviour
{
	/// <summary>
	/// A sound the creature makes now and then, every Interval.x to Interval.y seconds.
	/// </summary>
	public class RandomSound
	{
		public string SFX = null;
		public Vector2 Interval = new Vector2(10f, 20f);
	}

	/// <summary>
	/// The creature's balance, looked up when first read: by m_BalanceID, else by the BalanceID of
	/// the LevelObject on the creature, else by the object's name without "(Clone)".
	/// </summary>
	public class CreatureData
	{
		private CreatureBase m_Creature;
		private string m_BalanceID;
		private BalanceManager.CreatureData m_Balance;

		public CreatureData(CreatureBase creature)
		{
			m_Creature = creature;
		}

		public string BalanceID
		{
			get
			{
				if (m_BalanceID == null)
				{
					m_BalanceID = m_Creature.m_BalanceID;
					LevelObject lo = m_Creature.GetComponent<LevelObject>();
					if (string.IsNullOrEmpty(m_BalanceID) && lo != null)
						m_BalanceID = lo.BalanceID;
					if (string.IsNullOrEmpty(m_BalanceID))
						m_BalanceID = m_Creature.name.Replace("(Clone)", "").Trim();
				}
				return m_BalanceID;
			}
		}

		public BalanceManager.CreatureData Balance
		{
			get
			{
				if (m_Balance == null)
				{
					m_Balance = Singleton<BalanceManager>.Instance.GetCreatureData(BalanceID);
					// A creature without balance data walks at the default speed and never acts
					// randomly.
					if (m_Balance == null)
					{
						m_Balance = new BalanceManager.CreatureData();
						m_Balance.Speed = DEFAULT_SPEED;
						m_Balance.ActionChance = 0f;
						m_Balance.RandomBehavior = "";
					}
				}
				return m_Balance;
			}
		}
	}

	/// <summary>
	/// World units (screen pixels at zoom 1) per second.
	/// </summary>
	public const float DEFAULT_SPEED = 100f;

	/// <summary>
	/// Balance id of the creature; empty = the LevelObject's BalanceID or the object's name.
	/// </summary>
	public string m_BalanceID = "";
	public bool m_IsPlayerCreature = false;
	public bool m_CanTravelOnWater = false;

	protected Field m_ParentField = null;
	protected float m_Speed = DEFAULT_SPEED;
	protected CreatureData m_CreatureData;
	protected Component m_Home = null;
	protected RandomSound _sfx = new RandomSound();

	protected Animator m_Animator;
	protected Field m_HomeField;
	protected ObjectBase m_Target;
	protected bool m_Working = false;

	private List<Field> m_Path = new List<Field>();
	private Field m_Destination;
	private bool m_Visible = true;
	private bool m_IsAtHome = false;
	private bool m_GoingHome = false;
	private float m_NextSoundTime = -1f;

	public Field ParentField
	{
		get { return m_ParentField; }
		set { m_ParentField = value; }
	}

	/// <summary>
	/// Walking somewhere, or held by the object it was sent to.
	/// </summary>
	public bool Busy
	{
		get { return m_Path.Count > 0 || m_Working; }
	}

	public bool IsAtHome
	{
		get { return m_IsAtHome; }
		set { m_IsAtHome = value; }
	}

	public Component Home
	{
		get { return m_Home; }
		set { m_Home = value; }
	}

	public Field HomeField
	{
		get { return m_HomeField; }
		set { m_HomeField = value; }
	}

	public ObjectBase Target
	{
		get { return m_Target; }
	}

	public bool IsVisible
	{
		get { return m_Visible; }
	}

	public virtual bool IsPlayerCreature
	{
		get { return m_IsPlayerCreature; }
	}

	public virtual bool CanTravelOnWater
	{
		get { return m_CanTravelOnWater; }
	}

	protected virtual void Awake()
	{
		m_Animator = GetComponent<Animator>();
		m_CreatureData = new CreatureData(this);
	}

	protected virtual void Start()
	{
		if (m_ParentField == null)
			m_ParentField = Field.FindNearest(transform.position);
		if (m_HomeField == null)
			m_HomeField = m_ParentField;
		UpdateSpeed();
		Singleton<EventManager>.Instance.Bind(GameEvent.ObjectActionFinish, this, OnObjectActionFinish);
	}

	protected virtual void OnDestroy()
	{
		if (Singleton<EventManager>.Instance)
			Singleton<EventManager>.Instance.Unbind(this);
	}

	/// <summary>
	/// The object this creature was sent to is done: the creature shows again and walks home.
	/// </summary>
	protected virtual void OnObjectActionFinish(object param)
	{
		if (m_Target == null || (object)m_Target != param)
			return;
		ChangeVisibility(true);
		GoHome();
	}

	/// <summary>
	/// Moves along the path; entering a field calls Step, the last one arrives.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		UpdateRandomSound();

		if (m_Path.Count == 0)
			return;

		float move = m_Speed * Time.deltaTime;
		while (m_Path.Count > 0 && move > 0f)
		{
			Field next = m_Path[0];
			if (next == null)
			{
				m_Path.Clear();
				return;
			}
			Vector3 pos = transform.position;
			Vector3 to = new Vector3(next.transform.position.x, next.transform.position.y, pos.z);
			float dist = Vector3.Distance(pos, to);
			if (dist > move)
			{
				transform.position = pos + (to - pos) * (move / dist);
				return;
			}
			transform.position = to;
			move -= dist;
			m_Path.RemoveAt(0);
			m_ParentField = next;
			Step();
			// Step may have stopped or replaced the walk (PlaceAt, a new Goto).
			if (m_Path.Count == 0 && m_Destination != null)
				Arrive();
		}
	}

	/// <summary>
	/// Called each time the creature enters the next field of its path.
	/// </summary>
	protected virtual void Step()
	{
	}

	/// <summary>
	/// Called when the creature reaches the end of its path.
	/// </summary>
	public virtual void OnArrival(Field target)
	{
		m_ParentField = target;
		if (m_GoingHome && target == m_HomeField)
			IsAtHome = true;
		m_GoingHome = false;
	}

	protected virtual void UpdateSpeed()
	{
		m_Speed = m_CreatureData.Balance.Speed;
		if (m_Speed <= 0f)
			m_Speed = DEFAULT_SPEED;
	}

	/// <summary>
	/// Walks to a field with no object to work on; stays put when there is no way there.
	/// </summary>
	public void Goto_simple(Field destination)
	{
		GotoField(destination);
	}

	/// <summary>
	/// Walks to an object's field; on arrival the object gets OnCreatureArrived(this) and holds the
	/// creature (Busy) until it lets it go.
	/// </summary>
	public bool Goto(ObjectBase target)
	{
		if (target == null || target.ParentField == null)
			return false;
		m_Target = target;
		if (!GotoField(target.ParentField))
		{
			m_Target = null;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Walks back to the field the creature started from.
	/// </summary>
	public void GoHome()
	{
		m_Target = null;
		m_Working = false;
		if (GotoField(m_HomeField))
			m_GoingHome = true;
	}

	/// <summary>
	/// Lets go of the creature once the object is done with it.
	/// </summary>
	public void Release()
	{
		m_Target = null;
		m_Working = false;
	}

	public void StopWalking()
	{
		m_Path.Clear();
		m_Destination = null;
		m_GoingHome = false;
	}

	/// <summary>
	/// Puts the creature on a field at once, without walking.
	/// </summary>
	public void PlaceAt(Field field)
	{
		StopWalking();
		m_ParentField = field;
		if (field != null)
			transform.position = new Vector3(field.transform.position.x, field.transform.position.y, transform.position.z);
	}

	public void setAnimation(string anim)
	{
		if (m_Animator == null)
			return;
		m_Animator.speed = 1f;
		m_Animator.Play(anim);
	}

	/// <summary>
	/// Plays anim of the group, stretched to last time seconds, from start (0..1) of the clip.
	/// </summary>
	public void setAnimation(string group, string anim, float time, float start)
	{
		if (m_Animator == null)
			return;
		m_Animator.speed = time > 0f ? 1f / time : 1f;
		m_Animator.Play(anim, -1, start);
	}

	public void setIdle()
	{
		setAnimation("General", "Idle", 1.0f, 0.0f);
	}

	/// <summary>
	/// Shows or hides every renderer of the creature; it keeps running while hidden.
	/// </summary>
	public void ChangeVisibility(bool visible)
	{
		m_Visible = visible;
		foreach (Renderer r in GetComponentsInChildren<Renderer>())
			r.enabled = visible;
	}

	private bool GotoField(Field destination)
	{
		if (destination == null)
			return false;
		if (m_ParentField == null)
			m_ParentField = Field.FindNearest(transform.position);
		UpdateSpeed();
		IsAtHome = false;
		m_GoingHome = false;

		m_Path.Clear();
		m_Destination = destination;
		if (destination == m_ParentField)
		{
			// Already there: arrive on the next fixed step, so callers finish first.
			m_Path.Add(destination);
		}
		else
		{
			PathfindingManager.Path path = Singleton<PathfindingManager>.Instance.FindPath(m_ParentField, destination, this);
			if (path == null)
			{
				m_Destination = null;
				return false;
			}
			// The path runs from the destination back to the start field, which is left out.
			foreach (Field f in path)
			{
				if (f != m_ParentField)
					m_Path.Insert(0, f);
			}
		}
		setAnimation("Run");
		return true;
	}

	private void Arrive()
	{
		Field field = m_Destination != null ? m_Destination : m_ParentField;
		m_Destination = null;
		ObjectBase target = m_Target;
		if (target != null)
			m_Working = true;
		OnArrival(field);
		if (target != null && target == m_Target)
			target.OnCreatureArrived(this);
	}

	private void UpdateRandomSound()
	{
		if (string.IsNullOrEmpty(_sfx.SFX))
			return;
		if (m_NextSoundTime < 0f)
		{
			m_NextSoundTime = Time.time + Random.Range(_sfx.Interval.x, _sfx.Interval.y);
			return;
		}
		if (Time.time < m_NextSoundTime)
			return;
		m_NextSoundTime = Time.time + Random.Range(_sfx.Interval.x, _sfx.Interval.y);
		if (m_Visible && !m_IsAtHome)
			Singleton<AudioManager>.Instance.PlayFX(_sfx.SFX, transform, 1.0f);
	}
}
