// Stand-in for Unity's MonoBehaviour: coroutines (IEnumerator or method name), Invoke and the
// yield instructions. The messages themselves are sent by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal IEnumerator m_Root;
		internal string m_MethodName;
		internal float m_WaitUntil = -1;
		internal Coroutine m_WaitFor;
		internal bool m_Done;

		// Runs the coroutine until its next yield; false once it has ended.
		internal bool Step()
		{
			if (m_Done) return false;
			if (m_WaitFor != null && !m_WaitFor.m_Done) return true;
			m_WaitFor = null;
			if (m_WaitUntil >= 0 && Time.time < m_WaitUntil) return true;
			m_WaitUntil = -1;
			while (m_Stack.Count > 0)
			{
				IEnumerator top = m_Stack.Peek();
				// As in Unity, a coroutine that throws is logged and ends; whoever started it goes on.
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Engine.LogException(e); m_Done = true; return false; }
				if (!more) { m_Stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator) { m_Stack.Push((IEnumerator)y); continue; }
				if (y is WaitForSeconds) m_WaitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
				else if (y is Coroutine) m_WaitFor = (Coroutine)y;
				// Any other yield (null, WaitForEndOfFrame, WaitForFixedUpdate) just resumes on
				// the next StepCoroutines call. Unity, by contrast, resumes WaitForEndOfFrame at
				// the end of the same frame and WaitForFixedUpdate after the next physics step.
				return true;
			}
			m_Done = true;
			return false;
		}
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal List<Coroutine> m_Coroutines = new List<Coroutine>();
		[NonSerialized] internal List<KeyValuePair<string, float>> m_Invokes = new List<KeyValuePair<string, float>>();
		[NonSerialized] internal bool m_Awoken, m_Started, m_OnEnableSent;

		public bool useGUILayout = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return Start(routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started"); return null; }
			IEnumerator e = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 1 ? new object[] { value } : null);
			return Start(e, methodName);
		}
		public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }
		Coroutine Start(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			Coroutine c = new Coroutine { m_Owner = this, m_Root = routine, m_MethodName = name };
			c.m_Stack.Push(routine);
			if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return c; }
			m_Coroutines.Add(c);
			if (!c.Step()) m_Coroutines.Remove(c);
			return c;
		}
		public void StopCoroutine(string methodName) { foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) Stop(c); }
		public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Root == routine) Stop(c); }
		public void StopCoroutine(Coroutine routine) { if (routine != null) Stop(routine); }
		public void StopAllCoroutines() { foreach (Coroutine c in m_Coroutines.ToArray()) Stop(c); }
		void Stop(Coroutine c) { c.m_Done = true; m_Coroutines.Remove(c); }

		internal void StepCoroutines()
		{
			foreach (Coroutine c in m_Coroutines.ToArray())
			{
				if (m_Destroyed || !gameObject.activeInHierarchy) return;
				if (!c.m_Done && !c.Step()) m_Coroutines.Remove(c);
				else if (c.m_Done) m_Coroutines.Remove(c);
			}
		}

		public void Invoke(string methodName, float time) { m_Invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time)); }
		public void CancelInvoke() { m_Invokes.Clear(); }
		public void CancelInvoke(string methodName) { m_Invokes.RemoveAll(p => p.Key == methodName); }
		public bool IsInvoking() { return m_Invokes.Count > 0; }
		public bool IsInvoking(string methodName) { return m_Invokes.Exists(p => p.Key == methodName); }
		internal void StepInvokes()
		{
			foreach (KeyValuePair<string, float> p in m_Invokes.ToArray())
				if (Time.time >= p.Value && m_Invokes.Remove(p) && !m_Destroyed)
					Engine.Send(this, p.Key, null);
		}

		public static void print(object message) { Debug.Log(message); }
	}
}
