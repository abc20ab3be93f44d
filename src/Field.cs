using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One node of the level's walking grid. Creatures walk from field to field over Neighbors; level
/// objects stand on fields and block them until they let creatures run through.
/// </summary>
public class Field : MonoBehaviour
{
	/// <summary>
	/// Linked fields. When none are set, every field closer than m_LinkDistance is linked (0 =
	/// one and a half times the distance to the nearest other field).
	/// </summary>
	public List<Field> m_Neighbors = new List<Field>();
	public float m_LinkDistance = 0f;
	public bool m_IsWater = false;
	/// <summary>
	/// Marks the field the workers start from; without one, the field nearest to the van is used.
	/// </summary>
	public bool m_IsHome = false;

	private ObjectBase m_RestrictFor = null;
	private List<ObjectBase> m_Objects = new List<ObjectBase>();
	private List<ObjectBase> m_RemovedObjects = new List<ObjectBase>();
	private bool m_ObjectsCollected = false;
	private bool m_NeighborsLinked = false;

	private static HashSet<Field> s_Reachable = null;
	private static int s_ReachableFrame = -1;

	public IEnumerable<Field> Neighbors
	{
		get
		{
			LinkNeighbors();
			return m_Neighbors;
		}
	}

	/// <summary>
	/// An object that owns this field: only creatures going to or coming from that object may
	/// step on it.
	/// </summary>
	public ObjectBase RestrictFor
	{
		get { return m_RestrictFor; }
		set { m_RestrictFor = value; }
	}

	public bool IsWater
	{
		get { return m_IsWater; }
		set { m_IsWater = value; }
	}

	/// <summary>
	/// True when a worker can get here from home: over free land fields and built piers, or to an
	/// object that stands next to one of them.
	/// </summary>
	public bool IsReachable
	{
		get
		{
			UpdateReachable();
			return s_Reachable.Contains(this);
		}
	}

	public List<ObjectBase> Objects
	{
		get
		{
			CollectObjects();
			return m_Objects;
		}
	}

	public void AddObject(ObjectBase obj)
	{
		CollectObjects();
		m_RemovedObjects.Remove(obj);
		if (obj != null && !m_Objects.Contains(obj))
			m_Objects.Add(obj);
	}

	public void RemoveObject(ObjectBase obj)
	{
		CollectObjects();
		m_Objects.Remove(obj);
		if (!m_RemovedObjects.Contains(obj))
			m_RemovedObjects.Add(obj);
	}

	/// <summary>
	/// A field is blocked by any object on it that creatures cannot run through.
	/// </summary>
	public bool isBlocking()
	{
		CollectObjects();
		foreach (ObjectBase obj in m_Objects)
		{
			if (obj != null && !obj.isRunThrough())
				return true;
		}
		return false;
	}

	/// <summary>
	/// Going between water and land (either way) is only possible where one of the two fields
	/// holds an object to run through, such as a built pier or a boat.
	/// </summary>
	public bool isWaterBlocking(Field from, CreatureBase creature)
	{
		if (from == null || from.IsWater == IsWater)
			return false;
		return !HasRunThroughObject() && !from.HasRunThroughObject();
	}

	/// <summary>
	/// A random free neighbour other than avoid, or null when there is none.
	/// </summary>
	public Field getRandomNeighbor(Field avoid, CreatureBase creature)
	{
		List<Field> free = new List<Field>();
		foreach (Field f in Neighbors)
		{
			if (f == null || f == avoid || f.RestrictFor != null || f.isBlocking())
				continue;
			if (f.IsWater && (creature == null || !creature.CanTravelOnWater))
				continue;
			if (GameWorld.Instance != null && GameWorld.Instance.PiersPresent && f.isWaterBlocking(this, creature))
				continue;
			free.Add(f);
		}
		if (free.Count == 0)
			return null;
		return free[Random.Range(0, free.Count)];
	}

	/// <summary>
	/// The field closest to a world position, or null when the level has none.
	/// </summary>
	public static Field FindNearest(Vector3 position)
	{
		Field best = null;
		float bestDist = float.MaxValue;
		foreach (Field f in FindObjectsOfType<Field>())
		{
			float d = Vector2.Distance(f.transform.position, position);
			if (d < bestDist)
			{
				bestDist = d;
				best = f;
			}
		}
		return best;
	}

	/// <summary>
	/// The field workers start from.
	/// </summary>
	public static Field FindHome()
	{
		foreach (Field f in FindObjectsOfType<Field>())
		{
			if (f.m_IsHome)
				return f;
		}
		GameObject van = GameObject.Find("Van");
		if (van == null)
			van = GameObject.Find("Van1");
		return van != null ? FindNearest(van.transform.position) : null;
	}

	private bool HasRunThroughObject()
	{
		CollectObjects();
		foreach (ObjectBase obj in m_Objects)
		{
			if (obj != null && obj.isRunThrough())
				return true;
		}
		return false;
	}

	// Objects register by standing on the field: the first query gathers every object whose
	// ParentField is this one, except those already removed.
	private void CollectObjects()
	{
		if (m_ObjectsCollected)
			return;
		m_ObjectsCollected = true;
		foreach (ObjectBase obj in FindObjectsOfType<ObjectBase>())
		{
			if (obj.ParentField == this && !m_Objects.Contains(obj) && !m_RemovedObjects.Contains(obj))
				m_Objects.Add(obj);
		}
	}

	private void LinkNeighbors()
	{
		if (m_NeighborsLinked)
			return;
		m_NeighborsLinked = true;
		m_Neighbors.RemoveAll(f => f == null);
		if (m_Neighbors.Count > 0)
			return;

		Field[] all = FindObjectsOfType<Field>();
		float range = m_LinkDistance;
		if (range <= 0f)
		{
			float nearest = float.MaxValue;
			foreach (Field f in all)
			{
				if (f != this)
					nearest = Mathf.Min(nearest, Vector2.Distance(f.transform.position, transform.position));
			}
			range = nearest * 1.5f;
		}
		foreach (Field f in all)
		{
			if (f != this && Vector2.Distance(f.transform.position, transform.position) <= range)
				m_Neighbors.Add(f);
		}
	}

	// Reachability is worked out once per frame for the whole grid, by a flood from home over free
	// land fields.
	private static void UpdateReachable()
	{
		if (s_Reachable != null && s_ReachableFrame == Time.frameCount)
			return;
		s_ReachableFrame = Time.frameCount;
		s_Reachable = new HashSet<Field>();

		Field home = FindHome();
		if (home == null)
			return;
		Queue<Field> open = new Queue<Field>();
		s_Reachable.Add(home);
		open.Enqueue(home);
		while (open.Count > 0)
		{
			Field f = open.Dequeue();
			foreach (Field n in f.Neighbors)
			{
				if (n == null || s_Reachable.Contains(n))
					continue;
				// Water is reached only for the object standing on it; workers walk it only over a
				// built pier.
				if (n.IsWater && !n.HasRunThroughObject())
				{
					if (n.Objects.Count > 0)
						s_Reachable.Add(n);
					continue;
				}
				// A blocked field can be reached to work on its object, but not walked through.
				s_Reachable.Add(n);
				if (!n.isBlocking() && n.RestrictFor == null)
					open.Enqueue(n);
			}
		}
	}
}
