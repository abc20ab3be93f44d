using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;

/// <summary>
/// Shared helpers: reading the data tables and their cells, time labels, and the visibility, alpha
/// and movement tweens of the menus.
/// </summary>
public static class Utils
{
	public const string SHEET_SEPARATOR = "#sheet";

	private const string POLISH_CHARACTERS = "ąćęłńóśźżĄĆĘŁŃÓŚŹŻ";

	#region Cells

	/// <summary>
	/// Whole number in invariant culture; a cell such as "3.0" gives 3. Empty or bad text gives the
	/// fallback.
	/// </summary>
	public static int ToInt(string text, int fallback)
	{
		if (string.IsNullOrEmpty(text))
			return fallback;

		text = text.Trim();
		int result;
		if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
			return result;

		float f;
		if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out f) && f >= int.MinValue && f <= int.MaxValue)
			return (int)f;

		return fallback;
	}

	/// <summary>
	/// Number in invariant culture ("0.5"); a decimal comma is accepted too. Empty or bad text gives 0.
	/// </summary>
	public static float ToFloat(string text)
	{
		if (string.IsNullOrEmpty(text))
			return 0f;

		float result;
		if (float.TryParse(text.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out result))
			return result;

		return 0f;
	}

	/// <summary>
	/// "1", "true", "yes" (any case) are true; anything else, empty included, is false.
	/// </summary>
	public static bool ToBool(string text)
	{
		if (string.IsNullOrEmpty(text))
			return false;

		string t = text.Trim().ToLowerInvariant();
		if (t == "true" || t == "yes" || t == "y")
			return true;

		return ToFloat(t) != 0f;
	}

	/// <summary>
	/// "#RRGGBB" or "#RRGGBBAA" (the # may be left out), or three or four numbers separated by spaces,
	/// commas or semicolons: 0..1 each, or 0..255 when any of them is above 1. Bad text gives white.
	/// </summary>
	public static Color ToColor(string text)
	{
		if (string.IsNullOrEmpty(text))
			return Color.white;

		string t = text.Trim();
		string hex = t.StartsWith("#") ? t.Substring(1) : t;
		if ((hex.Length == 6 || hex.Length == 8) && IsHex(hex))
		{
			float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
			float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
			float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
			float a = hex.Length == 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
			return new Color(r, g, b, a);
		}

		float[] n = ToFloats(t);
		if (n.Length < 3)
			return Color.white;

		float scale = 1f;
		foreach (float v in n)
		{
			if (v > 1f)
				scale = 1f / 255f;
		}
		return new Color(n[0] * scale, n[1] * scale, n[2] * scale, n.Length > 3 ? n[3] * scale : 1f);
	}

	/// <summary>
	/// "x y" (or "x,y", "x;y"); a single number gives (x, x); bad text gives (0, 0).
	/// </summary>
	public static Vector2 ToVector2(string text)
	{
		float[] n = ToFloats(text);
		if (n.Length == 0)
			return Vector2.zero;
		if (n.Length == 1)
			return new Vector2(n[0], n[0]);
		return new Vector2(n[0], n[1]);
	}

	private static float[] ToFloats(string text)
	{
		List<float> result = new List<float>();
		if (string.IsNullOrEmpty(text))
			return result.ToArray();

		foreach (string part in text.Split(new char[] { ' ', '\t', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			float f;
			if (!float.TryParse(part, NumberStyles.Float, CultureInfo.InvariantCulture, out f))
				return new float[0];
			result.Add(f);
		}
		return result.ToArray();
	}

	private static bool IsHex(string text)
	{
		foreach (char c in text)
		{
			if (!Uri.IsHexDigit(c))
				return false;
		}
		return true;
	}

	/// <summary>
	/// True when the text holds any Latin letter (a-z, A-Z) or a Polish one; used to pick the default
	/// font for such credit lines in Japanese and Korean.
	/// </summary>
	public static bool ContainsPolishOrEnglishCharacters(string text)
	{
		if (string.IsNullOrEmpty(text))
			return false;

		foreach (char c in text)
		{
			if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || POLISH_CHARACTERS.IndexOf(c) >= 0)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Seconds as "m:ss", whole seconds cut off: 65.7 gives "1:05", -5 gives "-0:05".
	/// </summary>
	public static string TimeToString(float seconds)
	{
		string sign = seconds < 0f ? "-" : string.Empty;
		int total = (int)Mathf.Abs(seconds);
		return sign + (total / 60).ToString(CultureInfo.InvariantCulture) + ":" + (total % 60).ToString("00", CultureInfo.InvariantCulture);
	}

	#endregion Cells

	#region Spreadsheet

	/// <summary>
	/// Reads the Resources text at the path as [sheet][row][cell]: one row a line, cells separated
	/// by TAB, sheets separated by a line holding only "#sheet". Header rows are kept; every row is
	/// padded with "" to the widest row of its sheet. A missing resource gives an empty list.
	/// </summary>
	public static List<List<List<string>>> ReadSpreadsheet(string resourcePath)
	{
		List<List<List<string>>> workbook = new List<List<List<string>>>();

		TextAsset asset = Resources.Load(resourcePath) as TextAsset;
		if (asset == null)
		{
			Debug.LogWarning("Utils::ReadSpreadsheet: resource '" + resourcePath + "' not found");
			return workbook;
		}

		string text = asset.text ?? string.Empty;
		if (text.Length > 0 && text[0] == '\uFEFF')
			text = text.Substring(1);

		string[] lines = text.Split('\n');
		int count = lines.Length;
		// The newline that ends the last row does not start another row.
		if (count > 0 && lines[count - 1].TrimEnd('\r').Length == 0)
			count--;

		List<List<string>> sheet = new List<List<string>>();
		for (int i = 0; i < count; i++)
		{
			string line = lines[i].TrimEnd('\r');
			if (line.Trim() == SHEET_SEPARATOR)
			{
				// A separator on the first line opens the first sheet and ends nothing.
				if (i > 0)
				{
					workbook.Add(PadSheet(sheet));
					sheet = new List<List<string>>();
				}
				continue;
			}
			sheet.Add(new List<string>(line.Split('\t')));
		}
		if (count > 0)
			workbook.Add(PadSheet(sheet));

		return workbook;
	}

	private static List<List<string>> PadSheet(List<List<string>> sheet)
	{
		int width = 1;
		foreach (List<string> row in sheet)
			width = Math.Max(width, row.Count);

		foreach (List<string> row in sheet)
		{
			while (row.Count < width)
				row.Add(string.Empty);
		}
		return sheet;
	}

	#endregion Spreadsheet

	#region Visibility

	/// <summary>
	/// Turns the renderers of the object and its active children on or off (labels too). Objects
	/// stay active, so their scripts and coroutines keep running.
	/// </summary>
	public static void SetVisible(GameObject go, bool visible)
	{
		if (go == null)
			return;

		foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
			r.enabled = visible;
	}

	/// <summary>
	/// Like SetVisible, but through the whole hierarchy, inactive children included.
	/// </summary>
	public static void SetVisibleRecursively(GameObject go, bool visible)
	{
		if (go == null)
			return;

		foreach (Renderer r in go.GetComponentsInChildren<Renderer>(true))
			r.enabled = visible;
	}

	/// <summary>
	/// Shows or hides a menu part for the eye and for taps: the renderers, labels and colliders of the
	/// object and its children, inactive ones too.
	/// </summary>
	public static void SetInteractive(GameObject go, bool isTrue)
	{
		SetVisibleRecursively(go, isTrue);
		foreach (TextMeshPro tmp in go.GetComponentsInChildren<TextMeshPro>(true))
			tmp.enabled = isTrue;
		foreach (Collider2D c in go.GetComponentsInChildren<Collider2D>(true))
			c.enabled = isTrue;
	}

	/// <summary>
	/// Sets the alpha of the object's sprite, label or material; with recursive, of its children too.
	/// </summary>
	public static void SetOpacity(GameObject go, float alpha, bool recursive = false)
	{
		foreach (GameObject target in FadeTargets(go, recursive))
			LeanTween.SetAlpha(target, alpha);
	}

	/// <summary>Label at full alpha; it can still be faded afterwards.</summary>
	public static void Show(TextMeshPro label)
	{
		SetLabelAlpha(label, 1f);
	}

	/// <summary>Label at zero alpha; it can still be faded in afterwards.</summary>
	public static void Hide(TextMeshPro label)
	{
		SetLabelAlpha(label, 0f);
	}

	private static void SetLabelAlpha(TextMeshPro label, float alpha)
	{
		if (label == null)
			return;

		Color c = label.color;
		c.a = alpha;
		label.color = c;
	}

	/// <summary>
	/// Bold through the label's rich text tags, so the font stays the same.
	/// </summary>
	public static void SetBold(TextMeshPro label, bool bold)
	{
		if (label == null)
			return;

		string text = label.text ?? string.Empty;
		while (text.StartsWith("<b>") && text.EndsWith("</b>"))
			text = text.Substring(3, text.Length - 7);

		label.text = bold && text.Length > 0 ? "<b>" + text + "</b>" : text;
	}

	/// <summary>The two objects trade their world positions.</summary>
	public static void SwapPosition(Transform a, Transform b)
	{
		Vector3 pos = a.position;
		a.position = b.position;
		b.position = pos;
	}

	/// <summary>
	/// Size of the label's text in GUI units (pixels under the GUI camera): its text size scaled by
	/// the label's transform.
	/// </summary>
	public static Vector2 GetPixelSize(TextMeshPro label)
	{
		if (label == null)
			return Vector2.zero;

		Vector2 size = label.TextSize;
		Vector3 scale = label.transform.lossyScale;
		return new Vector2(size.x * Mathf.Abs(scale.x), size.y * Mathf.Abs(scale.y));
	}

	#endregion Visibility

	#region Tweens

	/// <summary>
	/// Fades the object (and with recursive its children) from its current alpha to the alpha.
	/// ignoreTimeScale keeps the fade running while the game is paused. Time 0 sets it at once.
	/// </summary>
	public static void LeanFadeTo(GameObject go, float alpha, float time, bool recursive = true, bool ignoreTimeScale = true, LeanTweenType ease = LeanTweenType.linear)
	{
		foreach (GameObject target in FadeTargets(go, recursive))
			FadeTarget(target, alpha, time, 0f, ignoreTimeScale, ease);
	}

	/// <summary>
	/// Sets the alpha to fromAlpha, then fades to fully opaque after the delay.
	/// </summary>
	public static void LeanFadeFrom(GameObject go, float fromAlpha, float time, float delay, bool recursive, bool ignoreTimeScale, LeanTweenType ease)
	{
		foreach (GameObject target in FadeTargets(go, recursive))
		{
			LeanTween.SetAlpha(target, fromAlpha);
			FadeTarget(target, 1f, time, delay, ignoreTimeScale, ease);
		}
	}

	/// <summary>
	/// LeanFadeFrom after cancelling the tweens that run on the objects, so an earlier fade-out
	/// cannot win over this fade-in.
	/// </summary>
	public static void LeanFadeFromWithCancels(GameObject go, float fromAlpha, float time, float delay, bool recursive, bool ignoreTimeScale, LeanTweenType ease)
	{
		CancelTweens(go, recursive);
		LeanFadeFrom(go, fromAlpha, time, delay, recursive, ignoreTimeScale, ease);
	}

	/// <summary>
	/// LeanFadeTo after cancelling the tweens that run on the objects.
	/// </summary>
	public static void LeanFadeToWithCancels(GameObject go, float alpha, float time, bool recursive, bool ignoreTimeScale, LeanTweenType ease)
	{
		CancelTweens(go, recursive);
		LeanFadeTo(go, alpha, time, recursive, ignoreTimeScale, ease);
	}

	/// <summary>
	/// Puts the object at the position and moves it back to where it was.
	/// </summary>
	public static void LeanMoveFrom(GameObject go, Vector3 from, float time)
	{
		if (go == null)
			return;

		Vector3 to = go.transform.position;
		go.transform.position = from;
		if (time <= 0f)
			go.transform.position = to;
		else
			LeanTween.move(go, to, time);
	}

	/// <summary>
	/// Sets the alpha of the object and its children to from, then fades to to; time 0 is instant.
	/// </summary>
	public static void FadeFromTo(GameObject go, float from, float to, float time)
	{
		foreach (GameObject target in FadeTargets(go, true))
		{
			LeanTween.SetAlpha(target, from);
			FadeTarget(target, to, time, 0f, false, LeanTweenType.linear);
		}
	}

	/// <summary>
	/// Moves the object to the point in x and y, keeping its depth; time 0 is instant.
	/// </summary>
	public static void MoveTo(GameObject go, Vector2 to, float time)
	{
		if (go == null)
			return;

		Vector3 target = new Vector3(to.x, to.y, go.transform.position.z);
		if (time <= 0f)
			go.transform.position = target;
		else
			LeanTween.move(go, target, time);
	}

	private static void FadeTarget(GameObject target, float alpha, float time, float delay, bool ignoreTimeScale, LeanTweenType ease)
	{
		if (time <= 0f && delay <= 0f)
		{
			LeanTween.SetAlpha(target, alpha);
			return;
		}

		LeanTween.alpha(target, alpha, time).setDelay(delay).setIgnoreTimeScale(ignoreTimeScale).setEase(ease);
	}

	private static void CancelTweens(GameObject go, bool recursive)
	{
		if (go == null)
			return;

		if (!recursive)
		{
			LeanTween.cancel(go);
			return;
		}

		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
			LeanTween.cancel(t.gameObject);
	}

	/// <summary>
	/// The object, and with recursive every child, that has something to fade: a sprite, a label
	/// or another renderer.
	/// </summary>
	private static List<GameObject> FadeTargets(GameObject go, bool recursive)
	{
		List<GameObject> result = new List<GameObject>();
		if (go == null)
			return result;

		if (!recursive)
		{
			if (HasAlpha(go))
				result.Add(go);
			return result;
		}

		foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
		{
			if (HasAlpha(t.gameObject))
				result.Add(t.gameObject);
		}
		return result;
	}

	private static bool HasAlpha(GameObject go)
	{
		return go.GetComponent<Renderer>() != null || go.GetComponent<TextMeshPro>() != null;
	}

	#endregion Tweens

	#region Effects

	/// <summary>
	/// Plays a just-instantiated effect and destroys its instance when one run is over. With
	/// scaledTime false the run is timed in real time, so the effect also ends while the game is
	/// paused (summary, fireworks).
	/// </summary>
	public static IEnumerator PlayEffect(ParticleSystem effect, bool scaledTime)
	{
		if (effect == null)
			yield break;

		// The callers instantiate an effect prefab and pass its particle system, which may sit on
		// a child of the instance: the whole instance goes at the end.
		GameObject instance = effect.transform.root.gameObject;
		effect.Play(true);

		float lifetime = effect.startDelay + effect.duration + effect.startLifetime;
		float passed = 0f;
		while (passed < lifetime && effect != null)
		{
			yield return null;
			passed += scaledTime ? Time.deltaTime : Time.unscaledDeltaTime;
		}

		if (instance != null)
			UnityEngine.Object.Destroy(instance);
	}

	#endregion Effects
}
