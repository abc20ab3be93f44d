// Stand-in for Unity's renderers, sprites, materials, textures, fonts, cameras, particle systems,
// animators and audio: plain holders of their state, with no drawing. Placeholder art is blank.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width = 100, height = 100;
		public FilterMode filterMode;
		public TextureWrapMode wrapMode;
	}
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color32[] m_Pixels = new Color32[100 * 100];
		public TextureFormat format = TextureFormat.RGBA32;
		public Vector2 texelSize { get { return new Vector2(1f / width, 1f / height); } }
		public Texture2D() { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; this.format = format; m_Pixels = new Color32[width * height]; }
		public bool Resize(int w, int h) { width = w; height = h; m_Pixels = new Color32[w * h]; return true; }
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public void SetPixels32(Color32[] c) { m_Pixels = (Color32[])c.Clone(); }
		public void SetPixels32(int x, int y, int w, int h, Color32[] c)
		{
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) m_Pixels[(y + j) * width + x + i] = c[j * w + i];
		}
		public void Apply() { }
		public void Apply(bool mipmaps) { }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name yields a new shader, so the result is never null; Unity's Shader.Find returns
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return Material.PropertyToID(name); }
	}

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, object> m_Properties = new Dictionary<string, object>();
		[NonSerialized] HashSet<string> m_Keywords = new HashSet<string>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; name = source.name; m_Properties = new Dictionary<string, object>(source.m_Properties); m_Keywords = new HashSet<string>(source.m_Keywords); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		/// <summary>
		/// True only once the property has been set on this material, whereas Unity answers from
		/// the properties the shader declares.
		/// </summary>
		public bool HasProperty(string p) { return m_Properties.ContainsKey(p); }
		public bool HasProperty(int id) { return m_Properties.ContainsKey(Shader_PropertyName(id)); }
		public void SetFloat(string p, float v) { m_Properties[p] = v; }
		public void SetFloat(int id, float v) { m_Properties[Shader_PropertyName(id)] = v; }
		public float GetFloat(string p) { object v; return m_Properties.TryGetValue(p, out v) && v is float ? (float)v : 0f; }
		public float GetFloat(int id) { return GetFloat(Shader_PropertyName(id)); }
		public void SetColor(string p, Color c) { m_Properties[p] = c; }
		public void SetColor(int id, Color c) { m_Properties[Shader_PropertyName(id)] = c; }
		public Color GetColor(string p) { object v; return m_Properties.TryGetValue(p, out v) && v is Color ? (Color)v : Color.white; }
		public Color GetColor(int id) { return GetColor(Shader_PropertyName(id)); }
		public void SetTexture(string p, Texture t) { m_Properties[p] = t; }
		public Texture GetTexture(string p) { object v; return m_Properties.TryGetValue(p, out v) ? v as Texture : null; }
		public void SetTextureOffset(string p, Vector2 o) { m_Properties[p + "_ST_offset"] = o; }
		public Vector2 GetTextureOffset(string p) { object v; return m_Properties.TryGetValue(p + "_ST_offset", out v) ? (Vector2)v : Vector2.zero; }
		public void SetTextureScale(string p, Vector2 s) { m_Properties[p + "_ST_scale"] = s; }
		public bool SetPass(int pass) { return true; }
		public void EnableKeyword(string k) { m_Keywords.Add(k); }
		public void DisableKeyword(string k) { m_Keywords.Remove(k); }
		public bool IsKeywordEnabled(string k) { return m_Keywords.Contains(k); }
		public string[] shaderKeywords { get { return new List<string>(m_Keywords).ToArray(); } set { m_Keywords = new HashSet<string>(value); } }
		static List<string> s_Ids = new List<string>();
		internal static string Shader_PropertyName(int id) { return id >= 0 && id < s_Ids.Count ? s_Ids[id] : "#" + id; }
		internal static int PropertyToID(string name) { int i = s_Ids.IndexOf(name); if (i < 0) { s_Ids.Add(name); i = s_Ids.Count - 1; } return i; }
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect = new Rect(0, 0, 100, 100);
		/// <summary>
		/// Sprites made by the three-argument Create keep one pixel per unit; Unity's Sprite.Create
		/// defaults to 100.
		/// </summary>
		public float pixelsPerUnit = 1f;
		public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0)); } }
		public Rect textureRect { get { return rect; } }
		/// <summary>
		/// Always the centre of rect, because Create ignores its pivot argument; in Unity, pivot is
		/// the one given at creation.
		/// </summary>
		public Vector2 pivot { get { return new Vector2(rect.width / 2, rect.height / 2); } }
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot) { return new Sprite { texture = t, rect = r }; }
		public static Sprite Create(Texture2D t, Rect r, Vector2 pivot, float ppu) { return new Sprite { texture = t, rect = r, pixelsPerUnit = ppu }; }
	}

	public class Font : Object
	{
		public Material material;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[NonSerialized] bool m_MaterialInstanced;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public int sortingLayerID;
		/// <summary>
		/// Only enabled and active here; Unity's isVisible is true only while some camera renders
		/// the object.
		/// </summary>
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material material
		{
			get
			{
				if (!m_MaterialInstanced) { sharedMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null); m_MaterialInstanced = true; }
				return sharedMaterial;
			}
			set { sharedMaterial = value; m_MaterialInstanced = true; }
		}
		public Material[] materials { get { return new Material[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return new Material[] { sharedMaterial }; } }
		/// <summary>Size in local units before the transform's scale.</summary>
		protected virtual Vector3 LocalSize { get { return Vector3.one; } }
		/// <summary>
		/// An axis-aligned box centred on the transform that ignores rotation and sprite pivot,
		/// where Unity gives the world bounds of the drawn geometry.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(LocalSize, transform.lossyScale);
				return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		protected override Vector3 LocalSize { get { return sprite != null ? sprite.bounds.size : Vector3.zero; } }
	}
	public class MeshRenderer : Renderer { }
	public class LineRenderer : Renderer { }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public Font font;
		public int fontSize;
		public float characterSize = 1;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public FontStyle fontStyle;
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic = true;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor = Color.black;
		public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
		public Rect rect = new Rect(0, 0, 1, 1);
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;

		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public static Camera[] allCameras { get { return (Camera[])FindObjectsOfType(typeof(Camera)); } }
		public static Camera current { get { return main; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
		public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

		/// <summary>
		/// Always maps as an orthographic camera covering the whole screen, ignoring orthographic,
		/// rotation and rect, unlike Unity. For example, size 5 on a 600-pixel-high screen gives
		/// 5/300 world units per pixel, and the screen centre maps to the camera's own x and y.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			float unit = orthographicSize / (Screen.height / 2f);
			Vector3 p = transform.position;
			return new Vector3(p.x + (s.x - Screen.width / 2f) * unit, p.y + (s.y - Screen.height / 2f) * unit, p.z + s.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			float unit = orthographicSize / (Screen.height / 2f);
			Vector3 p = transform.position;
			return new Vector3((w.x - p.x) / unit + Screen.width / 2f, (w.y - p.y) / unit + Screen.height / 2f, w.z - p.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
		public Vector3 WorldToViewportPoint(Vector3 w) { Vector3 s = WorldToScreenPoint(w); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(s), Vector3.forward); }
		public void Render() { }
	}

	public class ParticleSystem : Component
	{
		public bool loop = true;
		public bool enableEmission = true;
		public bool playOnAwake = true;
		public float duration = 1f;
		public float startDelay;
		public float startLifetime = 1f;
		public float playbackSpeed = 1f;
		[NonSerialized] bool m_Playing;
		[NonSerialized] bool m_Paused;
		[NonSerialized] internal bool m_Awoken;
		[NonSerialized] float m_StartedAt;
		public bool isPlaying { get { return m_Playing && !m_Paused && (loop || Time.time - m_StartedAt < duration + startLifetime); } }
		public bool isPaused { get { return m_Paused; } }
		public bool isStopped { get { return !isPlaying && !m_Paused; } }
		public bool IsAlive() { return isPlaying; }
		public bool IsAlive(bool withChildren) { return isPlaying; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { m_Playing = true; m_Paused = false; m_StartedAt = Time.time; ForChildren(withChildren, p => p.Play(false)); }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { m_Playing = false; m_Paused = false; ForChildren(withChildren, p => p.Stop(false)); }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { if (m_Playing) m_Paused = true; ForChildren(withChildren, p => p.Pause(false)); }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { }
		public void Emit(int count) { }
		void ForChildren(bool yes, Action<ParticleSystem> a)
		{
			if (!yes) return;
			foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) if (p != this) a(p);
		}
	}

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		[NonSerialized] string m_State = "";
		[NonSerialized] Dictionary<string, object> m_Parameters = new Dictionary<string, object>();
		public float speed = 1f;
		public RuntimeAnimatorController runtimeAnimatorController;
		/// <summary>The state last played (the stand-in has no state machine).</summary>
		public string CurrentState { get { return m_State; } }
		public void Play(string state) { m_State = state; }
		public void Play(string state, int layer) { m_State = state; }
		public void Play(string state, int layer, float normalizedTime) { m_State = state; }
		public void CrossFade(string state, float t) { m_State = state; }
		public void SetTrigger(string name) { m_Parameters[name] = true; }
		public void SetBool(string name, bool v) { m_Parameters[name] = v; }
		public bool GetBool(string name) { object v; return m_Parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetFloat(string name, float v) { m_Parameters[name] = v; }
		public void SetInteger(string name, int v) { m_Parameters[name] = v; }
	}

	public class AudioClip : Object
	{
		public float length = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		[NonSerialized] bool m_Playing;
		[NonSerialized] float m_StartedAt;
		public bool isPlaying { get { return m_Playing && (loop || clip == null || Time.unscaledTime - m_StartedAt < clip.length); } }
		public void Play() { m_Playing = true; m_StartedAt = Time.unscaledTime; }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		/// <summary>
		/// Replaces clip and restarts it, ignoring the volume scale, whereas Unity's PlayOneShot
		/// leaves clip alone and layers the sound over any already playing.
		/// </summary>
		public void PlayOneShot(AudioClip c, float v) { clip = c; Play(); }
		public void Stop() { m_Playing = false; }
		/// <summary>
		/// Same as Stop here, and a later Play starts timing from zero; Unity keeps the position
		/// and resumes with UnPause.
		/// </summary>
		public void Pause() { m_Playing = false; }
	}
	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
	}

	public static class LayerMask
	{
		static readonly string[] s_Layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Gui" };
		public static int NameToLayer(string name) { return Array.IndexOf(s_Layers, name); }
		public static string LayerToName(int layer) { return layer >= 0 && layer < s_Layers.Length ? s_Layers[layer] : ""; }
		public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}
}
