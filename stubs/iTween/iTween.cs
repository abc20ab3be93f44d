// Stand-in for the iTween animation library: MoveTo, MoveBy and RotateBy that run over the frames as a
// component on the target (keys x, position, islocal, time, delay; loopType pingPong), and Stop; a new MoveTo replaces a running one.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInOutExpo, easeInOutBack }

	[NonSerialized] Action<float> m_Apply;
	[NonSerialized] float m_Time = 1f, m_Delay, m_Passed;
	[NonSerialized] bool m_PingPong, m_Forward = true, m_MoveTo;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[((string)args[i]).ToLowerInvariant()] = args[i + 1];
		return h;
	}
	static float Num(Hashtable h, string key, float def) { return h.ContainsKey(key) ? Convert.ToSingle(h[key]) : def; }
	static iTween Launch(GameObject go, Hashtable h, Action<float> apply)
	{
		iTween t = go.AddComponent<iTween>();
		t.m_Apply = apply;
		t.m_Time = Math.Max(Num(h, "time", 1f), 1e-5f);
		t.m_Delay = Num(h, "delay", 0f);
		t.m_PingPong = h.ContainsKey("looptype") && h["looptype"].ToString() == "pingPong";
		return t;
	}

	public static void MoveTo(GameObject go, Hashtable h)
	{
		bool local = h.ContainsKey("islocal") && (bool)h["islocal"];
		Transform tr = go.transform;
		Vector3 from = local ? tr.localPosition : tr.position;
		Vector3 to = h.ContainsKey("position") ? (Vector3)h["position"] : from;
		if (h.ContainsKey("x")) to.x = Num(h, "x", 0);
		// As iTween does, a new move to replaces one still running on the object.
		foreach (iTween t in go.GetComponents<iTween>()) if (t.m_MoveTo) { t.m_Apply = null; Destroy(t); }
		Launch(go, h, k => { Vector3 p = Vector3.Lerp(from, to, k); if (local) tr.localPosition = p; else tr.position = p; }).m_MoveTo = true;
	}
	public static void MoveBy(GameObject go, Hashtable h)
	{
		Transform tr = go.transform;
		Vector3 from = tr.localPosition;
		Vector3 by = new Vector3(Num(h, "x", 0), Num(h, "y", 0), Num(h, "z", 0));
		Launch(go, h, k => tr.localPosition = from + tr.localRotation * (by * k));
	}
	public static void RotateBy(GameObject go, Hashtable h)
	{
		Transform tr = go.transform;
		Quaternion from = tr.localRotation;
		Vector3 by = new Vector3(Num(h, "x", 0), Num(h, "y", 0), Num(h, "z", 0)) * 360f;
		Launch(go, h, k => tr.localRotation = from * Quaternion.Euler(by * k));
	}
	public static void Stop(GameObject go) { foreach (iTween t in go.GetComponents<iTween>()) Destroy(t); }

	void Update()
	{
		if (m_Apply == null) return;
		if (m_Delay > 0) { m_Delay -= Time.deltaTime; return; }
		m_Passed += Time.deltaTime;
		float k = Mathf.Clamp01(m_Passed / m_Time);
		m_Apply(m_Forward ? k : 1 - k);
		if (k < 1) return;
		if (m_PingPong) { m_Passed = 0; m_Forward = !m_Forward; }
		else Destroy(this);
	}
}
