// Stand-in for Unity's UnityEngine.UI Button and Text: holders with a click event that nothing draws.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		List<Action> m_Listeners = new List<Action>();
		public void AddListener(Action a) { m_Listeners.Add(a); }
		public void RemoveAllListeners() { m_Listeners.Clear(); }
		public void Invoke() { foreach (Action a in m_Listeners.ToArray()) a(); }
	}
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
	}
	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
}
