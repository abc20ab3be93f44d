using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Passes game events to the handlers that owners bind. An owner's handlers are removed together with
/// Unbind; owners that are destroyed objects are skipped.
/// </summary>
public class EventManager : Singleton<EventManager>
{
	private class Handler
	{
		public object Owner;
		public Action<object> Action;
	}

	private Dictionary<GameEvent, List<Handler>> m_Handlers = new Dictionary<GameEvent, List<Handler>>();

	public void Bind(GameEvent e, object owner, Action<object> handler)
	{
		if (!m_Handlers.ContainsKey(e))
		{
			m_Handlers[e] = new List<Handler>();
		}
		m_Handlers[e].Add(new Handler { Owner = owner, Action = handler });
	}

	public void Unbind(object owner)
	{
		foreach (List<Handler> handlers in m_Handlers.Values)
		{
			handlers.RemoveAll(h => h.Owner == owner);
		}
	}

	public void Trigger(GameEvent e, object param)
	{
		List<Handler> handlers;
		if (!m_Handlers.TryGetValue(e, out handlers))
		{
			return;
		}
		// Handlers may bind or unbind while the event runs, so a copy is walked.
		foreach (Handler h in handlers.ToArray())
		{
			UnityEngine.Object unityOwner = h.Owner as UnityEngine.Object;
			if (!ReferenceEquals(unityOwner, null) && unityOwner == null)
			{
				continue;
			}
			h.Action(param);
		}
	}
}
