// Stand-in for Unity's Application, Time, Debug, PlayerPrefs (kept in a file under
// persistentDataPath), Resources (files under the game's Resources folder), Screen and SystemInfo.
// A frame lasts 1/30 s, or 1/FRAME_RATE (a device below 20 frames a second counts as slow). The
// machine's screen resolutions are SCREEN_RESOLUTIONS ("1024x768 1920x1080 ..."), default a common
// monitor's list. A screenshot is a blank PNG of the screen's size: nothing is drawn here.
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
		/// <summary>
		/// Fixed at false in this stub, unlike Unity, which gives true while the game runs inside
		/// the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static string loadedLevelName { get { return Engine.LoadedLevelName; } }
		public static int loadedLevel { get { return Engine.LoadedLevel; } }
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void Quit() { Engine.QuitRequested = true; }
		/// <summary>
		/// Only writes the address to the log here; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
		public static void CaptureScreenshot(string file)
		{
			string path = Path.Combine(persistentDataPath, file);
			File.WriteAllBytes(path, BlankPng(Screen.width, Screen.height));
			Debug.Log("CaptureScreenshot " + path + " (blank: nothing is drawn here)");
		}
		/// <summary>A black RGB image in PNG form.</summary>
		static byte[] BlankPng(int w, int h)
		{
			MemoryStream raw = new MemoryStream();
			using (System.IO.Compression.ZLibStream z = new System.IO.Compression.ZLibStream(raw, System.IO.Compression.CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + 3 * w];
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BigEndian(ihdr, 0, w); BigEndian(ihdr, 4, h); ihdr[8] = 8; ihdr[9] = 2;
			Chunk(png, "IHDR", ihdr); Chunk(png, "IDAT", raw.ToArray()); Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}
		static void BigEndian(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, (int)~crc);
			s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
		}
	}

	public static class Time
	{
		/// <summary>The fixed length of one frame, in seconds.</summary>
		public static float FrameStep = DeviceStep();
		static float DeviceStep()
		{
			float rate;
			string s = Environment.GetEnvironmentVariable("FRAME_RATE");
			return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out rate) && rate > 0 ? 1f / rate : 1f / 30f;
		}
		public static float timeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		/// <summary>
		/// Here this moves in the same fixed frame steps as unscaledTime, while in Unity it is read
		/// from the real clock.
		/// </summary>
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
		internal static void Reset() { time = 0; unscaledTime = 0; deltaTime = 0; s_LevelStart = 0; timeScale = 1f; FrameStep = DeviceStep(); }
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
		/// <summary>
		/// The context object is ignored in this stub; Unity uses it to point the console entry at
		/// that object.
		/// </summary>
		public static void Log(object m, Object context) { Write("", m); }
		public static void LogWarning(object m) { Write("Warning: ", m); }
		public static void LogWarning(object m, Object context) { Write("Warning: ", m); }
		public static void LogError(object m) { Write("Error: ", m); }
		public static void LogError(object m, Object context) { Write("Error: ", m); }
		public static void LogException(Exception e) { Write("Exception: ", e); }
		/// <summary>
		/// ClearDeveloperConsole and DrawLine do nothing here, whereas Unity clears its console and
		/// draws the line in the Scene view.
		/// </summary>
		public static void ClearDeveloperConsole() { }
		public static void DrawLine(Vector3 a, Vector3 b, Color c) { }
		/// <summary>
		/// Fixed at false, unlike Unity, which gives true in the editor and in development builds.
		/// </summary>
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
		/// <summary>
		/// In this stub only Save writes the file, while Unity also writes the preferences when the
		/// application quits.
		/// </summary>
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
			// When no file matches, this gives a blank object of the asked type (a Texture2D for
			// plain Object) named after the path; Unity gives null for a path with no asset.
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
		/// <summary>
		/// Does nothing here; Unity unloads assets that nothing references any more.
		/// </summary>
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
		public static Resolution[] resolutions
		{
			get
			{
				string list = Environment.GetEnvironmentVariable("SCREEN_RESOLUTIONS");
				if (string.IsNullOrEmpty(list)) list = "800x600 1024x768 1280x720 1280x800 1366x768 1440x900 1680x1050 1920x1080";
				List<Resolution> r = new List<Resolution>();
				foreach (string wh in list.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] p = wh.Split('x');
					// The refresh rate is fixed at 60 here, while Unity reports each mode's real
					// rate.
					r.Add(new Resolution { width = int.Parse(p[0], CultureInfo.InvariantCulture), height = int.Parse(p[1], CultureInfo.InvariantCulture), refreshRate = 60 });
				}
				return r.ToArray();
			}
		}
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		/// <summary>
		/// Width and height change at once here; in Unity the switch takes effect only when the
		/// current frame is finished.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; Debug.Log("Screen.SetResolution " + w + "x" + h + (full ? " fullscreen" : " windowed")); }
		internal static void Reset() { width = 1280; height = 800; fullScreen = true; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// These are fixed values or host values here; Unity reads memory size and model from the
		/// device, and deviceUniqueIdentifier is a device id, not the machine name.
		/// </summary>
		public static int systemMemorySize { get { return 2048; } }
		public static string deviceModel { get { return "play"; } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}
}
