// Stand-in for the LeanTween tweening library: move, scale and alpha tweens that really run over the
// frames (driven by a hidden "~LeanTween" object kept across scene loads), with ping-pong loops,
// completion callbacks and unscaled time.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { notUsed, linear, easeOutQuad, easeInQuad, easeInOutQuad, easeOutBack, easeInBack, pingPong }

public class LTDescr
{
	internal GameObject m_Target;
	internal Action<float> m_Apply;
	internal float m_Time, m_Passed, m_Delay;
	internal bool m_PingPong, m_Unscaled, m_Forward = true;
	internal Action m_OnComplete;
	public LTDescr setLoopPingPong() { m_PingPong = true; return this; }
	public LTDescr setOnComplete(Action onComplete) { m_OnComplete = onComplete; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { m_Unscaled = useEstimatedTime; return this; }
	public LTDescr setIgnoreTimeScale(bool ignore) { m_Unscaled = ignore; return this; }
	public LTDescr setDelay(float delay) { m_Delay = delay; return this; }
	/// <summary>
	/// The ease is ignored in this stub and every tween runs linearly, unlike LeanTween, which
	/// shapes the tween with the chosen easing curve.
	/// </summary>
	public LTDescr setEase(LeanTweenType ease) { return this; }
}

public class LeanTween : MonoBehaviour
{
	static List<LTDescr> s_Tweens = new List<LTDescr>();
	static LeanTween s_Driver;

	static LTDescr Add(GameObject go, float time, Action<float> apply)
	{
		if (s_Driver == null)
		{
			GameObject d = new GameObject("~LeanTween");
			DontDestroyOnLoad(d);
			s_Driver = d.AddComponent<LeanTween>();
		}
		LTDescr t = new LTDescr { m_Target = go, m_Time = Math.Max(time, 1e-5f), m_Apply = apply };
		s_Tweens.Add(t);
		return t;
	}

	void Update()
	{
		foreach (LTDescr t in s_Tweens.ToArray())
		{
			if (t.m_Target == null) { s_Tweens.Remove(t); continue; }
			float dt = t.m_Unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			if (t.m_Delay > 0) { t.m_Delay -= dt; continue; }
			t.m_Passed += dt;
			float k = Mathf.Clamp01(t.m_Passed / t.m_Time);
			t.m_Apply(t.m_Forward ? k : 1 - k);
			if (k < 1) continue;
			if (t.m_PingPong) { t.m_Passed = 0; t.m_Forward = !t.m_Forward; continue; }
			s_Tweens.Remove(t);
			if (t.m_OnComplete != null) t.m_OnComplete();
		}
	}

	public static bool isTweening(GameObject go) { return s_Tweens.Exists(t => t.m_Target == go); }
	public static void cancel(GameObject go) { s_Tweens.RemoveAll(t => ReferenceEquals(t.m_Target, go)); }

	public static LTDescr move(GameObject go, Vector3 to, float time)
	{
		Vector3 from = go.transform.position;
		return Add(go, time, k => go.transform.position = Vector3.Lerp(from, to, k));
	}
	public static LTDescr scale(GameObject go, Vector3 to, float time)
	{
		Vector3 from = go.transform.localScale;
		return Add(go, time, k => go.transform.localScale = Vector3.Lerp(from, to, k));
	}
	/// <summary>Fades the object's sprite or material colour and its label to the alpha.</summary>
	public static LTDescr alpha(GameObject go, float to, float time)
	{
		float from = GetAlpha(go);
		return Add(go, time, k => SetAlpha(go, Mathf.Lerp(from, to, k)));
	}

	public static float GetAlpha(GameObject go)
	{
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		if (sr != null) return sr.color.a;
		TMPro.TextMeshPro tmp = go.GetComponent<TMPro.TextMeshPro>();
		if (tmp != null) return tmp.color.a;
		Renderer r = go.GetComponent<Renderer>();
		return r != null ? r.material.color.a : 1f;
	}
	public static void SetAlpha(GameObject go, float a)
	{
		SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
		if (sr != null) { Color c = sr.color; c.a = a; sr.color = c; return; }
		TMPro.TextMeshPro tmp = go.GetComponent<TMPro.TextMeshPro>();
		if (tmp != null) { Color c = tmp.color; c.a = a; tmp.color = c; return; }
		Renderer r = go.GetComponent<Renderer>();
		if (r != null) { Color c = r.material.color; c.a = a; r.material.color = c; }
	}
}
