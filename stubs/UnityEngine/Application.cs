// Stand-in for Unity's Application, Time, Debug, PlayerPrefs (kept in a file under
// persistentDataPath), Resources (files under the game's Resources folder), Screen and SystemInfo.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform { WindowsEditor, OSXEditor, WindowsPlayer, OSXPlayer, LinuxPlayer, IPhonePlayer, Android, WP8Player, MetroPlayerX86 }
	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Polish, Portuguese, Russian, Spanish, Unknown }
	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }

	public static class Application
	{
		public static string persistentDataPath { get { return Path.GetFullPath(Engine.DataPath); } }
		public static string streamingAssetsPath { get { return Path.Combine(persistentDataPath, "StreamingAssets"); } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static RuntimePlatform platform = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
		public static int loadedLevel { get { return Engine.LoadedLevel; } }
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void Quit() { Engine.QuitRequested = true; }
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void CaptureScreenshot(string file) { Debug.Log("CaptureScreenshot " + file + " (nothing is drawn here)"); }
	}

	public static class Time
	{
		/// <summary>The fixed length of one frame, in seconds.</summary>
		public const float FrameStep = 1f / 30f;
		public static float timeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float fixedDeltaTime = FrameStep;
		public static float timeSinceLevelLoad { get { return time - s_LevelStart; } }
		public static int frameCount { get { return Engine.FrameCount; } }
		static float s_LevelStart;
		internal static void Advance()
		{
			unscaledDeltaTime = FrameStep; unscaledTime += FrameStep;
			deltaTime = FrameStep * timeScale; time += deltaTime;
		}
		internal static void LevelLoaded() { s_LevelStart = time; }
		internal static void Reset() { time = 0; unscaledTime = 0; deltaTime = 0; s_LevelStart = 0; timeScale = 1f; }
	}

	public static class Debug
	{
		/// <summary>Every line logged, for the start program to print and the tests to read.</summary>
		public static readonly List<string> Lines = new List<string>();
		/// <summary>Whether lines go to standard error too (the start program prints them itself).</summary>
		public static bool Echo = true;
		static void Write(string kind, object m)
		{
			string line = kind + (m == null ? "Null" : m.ToString());
			Lines.Add(line);
			if (Echo) Console.Error.WriteLine(line);
		}
		public static void Log(object m) { Write("", m); }
		public static void Log(object m, Object context) { Write("", m); }
		public static void LogWarning(object m) { Write("Warning: ", m); }
		public static void LogWarning(object m, Object context) { Write("Warning: ", m); }
		public static void LogError(object m) { Write("Error: ", m); }
		public static void LogError(object m, Object context) { Write("Error: ", m); }
		public static void LogException(Exception e) { Write("Exception: ", e); }
		public static void ClearDeveloperConsole() { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		public static bool isDebugBuild { get { return false; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, string> s_Values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }
		static Dictionary<string, string> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, string>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						int tab = line.IndexOf('\t');
						if (tab > 0) s_Values[Uri.UnescapeDataString(line.Substring(0, tab))] = Uri.UnescapeDataString(line.Substring(tab + 1));
					}
				return s_Values;
			}
		}
		internal static void Reload() { s_Values = null; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { Values.Remove(key); }
		public static void DeleteAll() { Values.Clear(); }
		public static string GetString(string key, string def = "") { string v; return Values.TryGetValue(key, out v) ? v : def; }
		public static int GetInt(string key, int def = 0) { int i; return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : def; }
		public static float GetFloat(string key, float def = 0) { float f; return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : def; }
		public static void SetString(string key, string v) { Values[key] = v; }
		public static void SetInt(string key, int v) { Values[key] = v.ToString(CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float v) { Values[key] = v.ToString("R", CultureInfo.InvariantCulture); }
		public static void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> p in Values) lines.Add(Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(p.Value));
			File.WriteAllLines(FilePath, lines);
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
		public byte[] bytes { get; internal set; }
	}

	public static class Resources
	{
		/// <summary>A TextAsset from a file of the Resources folder (any extension); art types come back as
		/// blank placeholders named after the path; null where nothing is there.</summary>
		public static Object Load(string path) { return Load(path, typeof(TextAsset)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			if (type == typeof(TextAsset) || type == typeof(Object))
			{
				string file = FindFile(path);
				if (file != null)
				{
					byte[] b = File.ReadAllBytes(file);
					return new TextAsset { name = Path.GetFileName(path), bytes = b, text = new System.Text.UTF8Encoding(false).GetString(b).TrimStart('\uFEFF') };
				}
				if (type == typeof(TextAsset)) return null;
				type = typeof(Texture2D);
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = Path.GetFileName(path);
			return o;
		}
		static string FindFile(string path)
		{
			string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? "");
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
				if (Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) return f;
			return null;
		}
		public static void UnloadUnusedAssets() { }
	}

	[Serializable]
	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width = 1280;
		public static int height = 800;
		public static float dpi = 160;
		public static bool fullScreen = true;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static int sleepTimeout;
		public static Resolution[] resolutions { get { return new Resolution[] { new Resolution { width = width, height = height, refreshRate = 60 } }; } }
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public static class SystemInfo
	{
		public static int systemMemorySize { get { return 2048; } }
		public static string deviceModel { get { return "play"; } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
