using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The queue of tapped objects. Each frame the free workers go, in tap order, to the objects that
/// still miss workers of their type; a worker that reaches its object's field is handed to it, and
/// stays busy until the object releases it.
/// </summary>
public class ChainManager : Singleton<ChainManager>
{
	private List<ObjectBase> m_Chain = new List<ObjectBase>();
	private Dictionary<CreatureBase, ObjectBase> m_Walking = new Dictionary<CreatureBase, ObjectBase>();
	private Dictionary<CreatureBase, Field> m_WalkingTo = new Dictionary<CreatureBase, Field>();
	private HashSet<CreatureBase> m_Busy = new HashSet<CreatureBase>();
	private bool m_LevelFinished;

	public void Add(ObjectBase obj)
	{
		if (!m_Chain.Contains(obj))
		{
			m_Chain.Add(obj);
		}
	}

	public void Remove(ObjectBase obj)
	{
		m_Chain.Remove(obj);
	}

	/// <summary>
	/// The creature is free again and walks back home.
	/// </summary>
	public void Release(CreatureBase creature)
	{
		m_Walking.Remove(creature);
		m_WalkingTo.Remove(creature);
		m_Busy.Remove(creature);
		if (creature != null)
		{
			creature.GoHome();
		}
	}

	/// <summary>
	/// Undoes the last tap whose work has not started yet: costs come back, its workers stop.
	/// </summary>
	public void RemoveLastFromChainList()
	{
		m_Chain.RemoveAll(o => o == null);
		if (m_Chain.Count > 0)
		{
			m_Chain[m_Chain.Count - 1].CancelAction();
		}
	}

	public void OnLevelFinished()
	{
		m_LevelFinished = true;
		foreach (ObjectBase obj in m_Chain.ToArray())
		{
			if (obj != null)
			{
				obj.Chained = false;
			}
		}
		m_Chain.Clear();
	}

	void OnLevelWasLoaded(int level)
	{
		m_Chain.Clear();
		m_Walking.Clear();
		m_WalkingTo.Clear();
		m_Busy.Clear();
		m_LevelFinished = false;
	}

	void Update()
	{
		if (m_LevelFinished) return;
		updateWalking();
		dispatch();
	}

	private void updateWalking()
	{
		foreach (KeyValuePair<CreatureBase, ObjectBase> kv in new List<KeyValuePair<CreatureBase, ObjectBase>>(m_Walking))
		{
			CreatureBase creature = kv.Key;
			ObjectBase obj = kv.Value;
			if (creature == null || obj == null)
			{
				Release(creature);
				continue;
			}
			if (creature.ParentField == obj.ParentField)
			{
				m_Walking.Remove(creature);
				m_WalkingTo.Remove(creature);
				obj.OnCreatureReached(creature);
			}
			else if (m_WalkingTo[creature] != obj.ParentField)
			{
				// The object moved (a ghost): follow it.
				m_WalkingTo[creature] = obj.ParentField;
				creature.Goto_simple(obj.ParentField);
			}
		}
	}

	private void dispatch()
	{
		m_Chain.RemoveAll(o => o == null);
		ResourceManager rm = Singleton<ResourceManager>.Instance;
		foreach (ObjectBase obj in m_Chain.ToArray())
		{
			if (obj.ParentField == null) continue;
			foreach (HumanResourceType type in new List<HumanResourceType>(obj.getCreatureTypesList().Keys))
			{
				int missing = obj.GetMissingCreatures(type);
				foreach (Worker worker in rm.GetWorkers(type))
				{
					if (missing <= 0) break;
					if (m_Busy.Contains(worker)) continue;
					m_Busy.Add(worker);
					m_Walking[worker] = obj;
					m_WalkingTo[worker] = obj.ParentField;
					obj.OnCreatureSent(worker);
					missing--;
					if (worker.ParentField != obj.ParentField)
					{
						worker.setAnimation("Run");
						worker.Goto_simple(obj.ParentField);
					}
				}
			}
		}
	}
}
