// Stand-in for Unity's immediate-mode drawing (GUI, GUILayout, GUIStyle, GUIContent, GUISkin, GL)
// and WWW: nothing is drawn and no button is ever pressed; GL keeps its matrix stack and the vertices
// given since its last Begin. WWW reads local files (file://); anything else fails: there is no
// network here.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class RectOffset
	{
		public int left, right, top, bottom;
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }
	}

	public class GUIContent
	{
		public string text;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), onHover = new GUIStyleState();
		public float lineHeight = 16f;
		public RectOffset margin = new RectOffset { left = 4, right = 4, top = 4, bottom = 4 };
		public RectOffset padding = new RectOffset();
		public TextAnchor alignment;
		public int fontSize;
		public bool wordWrap;
		public GUIStyle() { }
		/// <summary>
		/// Copies only lineHeight, alignment, fontSize and the margin object itself, which both
		/// styles then share; Unity's copy constructor copies every property of the style,
		/// including padding, wordWrap and the state colors.
		/// </summary>
		public GUIStyle(GUIStyle other) { lineHeight = other.lineHeight; margin = other.margin; alignment = other.alignment; fontSize = other.fontSize; }
		/// <summary>
		/// Any string becomes a fresh default style here, whatever the name; in Unity the name is
		/// looked up as a style of the current skin.
		/// </summary>
		public static implicit operator GUIStyle(string name) { return new GUIStyle(); }
	}

	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), button = new GUIStyle(), box = new GUIStyle();
	}

	public static class GUI
	{
		public static GUISkin skin = new GUISkin();
		public static bool enabled = true;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static int depth;
		public static bool Button(Rect r, string text) { return false; }
		public static bool Button(Rect r, string text, GUIStyle style) { return false; }
		public static bool Button(Rect r, GUIContent content, GUIStyle style) { return false; }
		public static void Label(Rect r, string text) { }
		public static void Label(Rect r, string text, GUIStyle style) { }
		public static void Box(Rect r, string text) { }
		public static void BeginGroup(Rect r, string text, GUIStyle style) { }
		public static void EndGroup() { }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
		public static bool Button(string text) { return false; }
		public static void BeginHorizontal() { }
		public static void EndHorizontal() { }
	}

	public static class GL
	{
		public const int TRIANGLES = 4, QUADS = 7;
		static Stack<Matrix4x4> s_Stack = new Stack<Matrix4x4>();
		public static Matrix4x4 modelview = Matrix4x4.identity;
		public static void PushMatrix() { s_Stack.Push(modelview); }
		public static void PopMatrix() { if (s_Stack.Count > 0) modelview = s_Stack.Pop(); }
		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { modelview = Matrix4x4.identity; }
		public static void MultMatrix(Matrix4x4 m) { modelview = modelview * m; }
		public static List<Vector3> vertices = new List<Vector3>();
		public static void Begin(int mode) { vertices.Clear(); }
		public static void End() { }
		public static void Color(Color c) { }
		public static void TexCoord(Vector3 v) { }
		public static void TexCoord2(float x, float y) { }
		public static void Vertex(Vector3 v) { vertices.Add(v); }
		public static void Vertex3(float x, float y, float z) { vertices.Add(new Vector3(x, y, z)); }
	}

	public class WWW : IDisposable
	{
		public string url;
		public string error;
		public bool isDone = true;
		public float progress = 1f;
		public WWW(string url) { this.url = url; error = url.StartsWith("file://") && System.IO.File.Exists(url.Substring(7)) ? null : "no network here"; }
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
		public void Dispose() { }
	}
}
