// The start program: does the engine's part for the game's scripts. It loads the first scene, runs
// frames, and takes typed commands (one a line) so that a person can tap, press keys and read the
// screen as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
	public const string FirstScene = "splashScreen";
	/// <summary>The scenes the program may start from; a level is reached only through the game's own menus.</summary>
	public static readonly string[] StartScenes = { FirstScene, "boot", "achievementsTestTool", "samples" };

	public static int Main(string[] args)
	{
		string first = args.Length > 1 ? args[1] : FirstScene;
		if (Array.IndexOf(StartScenes, first) < 0)
		{
			Console.Error.WriteLine("FIRST-SCENE is one of " + string.Join(", ", StartScenes) + ", not " + first);
			return 2;
		}
		Engine.DataPath = args.Length > 0 ? args[0] : "play-data";
		Directory.CreateDirectory(Engine.DataPath);
		Scenes.RegisterAll();
		UnityEngine.Debug.Echo = false;
		Player player = new Player(Console.Out);
		player.Start(first);
		string line;
		while (!player.Quit && (line = Console.ReadLine()) != null)
			player.Command(line);
		if (!player.Quit) player.Command("quit");
		return 0;
	}
}

/// <summary>Runs the game and answers the commands; tests drive it the same way.</summary>
public class Player
{
	readonly TextWriter m_Out;
	int m_LogSeen;
	string m_Scene = "";
	Dictionary<string, string> m_Texts = new Dictionary<string, string>();
	public bool Quit { get; private set; }
	/// <summary>Frames run after a tap or key: half a second, for the screen to settle as a person waits.</summary>
	public const int SettleFrames = 15;

	public Player(TextWriter output) { m_Out = output; }

	public void Start(string scene = Program.FirstScene)
	{
		m_LogSeen = UnityEngine.Debug.Lines.Count;
		Engine.LoadLevelNow(scene);
		Frames(1);
		Report();
	}

	public void Command(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#")) return;
		int sp = line.IndexOf(' ');
		string verb = sp < 0 ? line : line.Substring(0, sp), arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
		m_Out.WriteLine("> " + line);
		switch (verb)
		{
			case "click": Click(arg); break;
			case "press": Press(arg); break;
			case "move": Move(arg); break;
			case "release": Input.QueueRelease(); Frames(1); break;
			case "hover": Hover(arg); break;
			case "rightclick": Input.QueueRightClick(); Frames(SettleFrames); break;
			case "key": Input.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); Frames(SettleFrames); break;
			case "type": Input.QueueText(arg); Frames(1); break;
			case "frames": Frames(int.Parse(arg)); break;
			case "wait": Frames((int)Math.Ceiling(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) / Time.FrameStep)); break;
			case "text": foreach (KeyValuePair<string, string> t in VisibleTexts()) m_Out.WriteLine(t.Key + ": " + t.Value); break;
			case "tree": foreach (GameObject go in Roots()) Tree(go.transform, ""); break;
			case "show": Show(arg); break;
			case "scene": m_Out.WriteLine("scene " + Application.loadedLevelName); break;
			case "quit": DoQuit(); return;
			default: m_Out.WriteLine("unknown command; commands: click NAME, press NAME, move DX DY, release, hover [NAME], rightclick, key KEYCODE, type TEXT, frames N, wait SECONDS, text, tree, show NAME, scene, quit"); return;
		}
		Report();
	}

	/// <summary>Runs frames; stops early when the game quits.</summary>
	public void Frames(int n)
	{
		for (int i = 0; i < n && !Quit; i++)
		{
			Engine.Step();
			if (Engine.QuitRequested) DoQuit();
		}
	}

	void DoQuit()
	{
		if (Quit) return;
		Quit = true;
		Engine.Broadcast("OnApplicationQuit", null);
		Report();
		m_Out.WriteLine("quit");
	}

	void Click(string name)
	{
		GameObject go = FindActive(name);
		if (go == null) { m_Out.WriteLine("no active object named " + name); return; }
		Vector2 screen = ScreenPoint(go);
		Input.Lift();
		Input.QueueTap(screen);
		// A UnityEngine.UI button takes the tap through the UI's event system.
		UnityEngine.UI.Button button = go.GetComponent<UnityEngine.UI.Button>();
		// As in Unity's event system, an exception thrown by a click handler is logged and the game goes on.
		if (button != null && button.enabled)
			try { button.onClick.Invoke(); }
			catch (Exception e) { Engine.LogException(e); }
		Frames(SettleFrames);
	}

	/// <summary>A finger put down on the object and held (one frame).</summary>
	void Press(string name)
	{
		GameObject go = FindActive(name);
		if (go == null) { m_Out.WriteLine("no active object named " + name); return; }
		Input.QueuePress(ScreenPoint(go));
		Frames(1);
	}

	/// <summary>The held finger moved by DX, DY screen pixels, 10 pixels a frame.</summary>
	void Move(string arg)
	{
		string[] d = arg.Split(' ');
		Vector2 by = new Vector2(float.Parse(d[0], System.Globalization.CultureInfo.InvariantCulture), d.Length > 1 ? float.Parse(d[1], System.Globalization.CultureInfo.InvariantCulture) : 0);
		Vector2 from = Input.mousePosition;
		int steps = Math.Max(1, (int)Math.Ceiling(Math.Max(Math.Abs(by.x), Math.Abs(by.y)) / 10));
		for (int i = 1; i <= steps; i++) Input.QueueMove(from + by * ((float)i / steps));
		Frames(steps);
	}

	/// <summary>Prints where the active object is (and the field under it in a level), and how it and
	/// its children look: each sprite shown or hidden with its alpha and scale, each label's colour and size, each particle system.</summary>
	void Show(string name)
	{
		GameObject go = FindActive(name);
		if (go == null) { m_Out.WriteLine("no active object named " + name); return; }
		Field f = Field.FindNearest(go.transform.position);
		m_Out.WriteLine(PathOf(go.transform) + " position " + go.transform.position + " rotation " + go.transform.rotation.eulerAngles + (f != null ? " on " + f.name : ""));
		foreach (SpriteRenderer r in go.GetComponentsInChildren<SpriteRenderer>())
			m_Out.WriteLine("  " + PathOf(r.transform) + ": " + (r.enabled ? "shown " : "hidden ") + (r.sprite != null ? r.sprite.name : "-") + " alpha " + r.color.a.ToString("0.##") + " scale " + r.transform.localScale.x.ToString("0.##"));
		foreach (TMPro.TextMeshPro t in go.GetComponentsInChildren<TMPro.TextMeshPro>())
			m_Out.WriteLine("  " + PathOf(t.transform) + " label \"" + t.text + "\" colour " + t.color + " size " + t.fontSize);
		foreach (TextMesh t in go.GetComponentsInChildren<TextMesh>())
			m_Out.WriteLine("  " + PathOf(t.transform) + " text \"" + t.text + "\" colour " + t.color + " size " + t.fontSize + " at " + t.transform.position + " order " + t.renderer.sortingOrder);
		foreach (ParticleSystem p in go.GetComponentsInChildren<ParticleSystem>())
			m_Out.WriteLine("  " + PathOf(p.transform) + " particles " + (p.isPlaying ? "playing" : "stopped") + (p.enableEmission ? "" : ", emission off"));
	}

	/// <summary>A finger rests on the object until the next click or hover; no name lifts it.</summary>
	void Hover(string name)
	{
		Input.Lift();
		if (name.Length > 0)
		{
			GameObject go = FindActive(name);
			if (go == null) { m_Out.WriteLine("no active object named " + name); return; }
			Input.Hover(ScreenPoint(go));
		}
		Frames(SettleFrames);
	}

	/// <summary>The screen point of an object: the centre of its collider (else its position), through the
	/// GUI camera for objects on the Gui layer, else the main camera.</summary>
	public static Vector2 ScreenPoint(GameObject go)
	{
		Collider2D col = go.GetComponent<Collider2D>();
		Vector3 world = col != null ? col.bounds.center : go.transform.position;
		Camera cam = null;
		if (go.layer == LayerMask.NameToLayer("Gui"))
		{
			GameObject g = GameObject.FindWithTag("GuiCamera");
			if (g != null) cam = g.GetComponent<Camera>();
		}
		if (cam == null) cam = Camera.main;
		return cam != null ? (Vector2)cam.WorldToScreenPoint(world) : (Vector2)world;
	}

	public static GameObject FindActive(string name)
	{
		foreach (GameObject root in Roots())
		{
			GameObject f = Find(root.transform, name);
			if (f != null) return f;
		}
		return null;
	}
	static GameObject Find(Transform t, string name)
	{
		if (!t.gameObject.activeSelf) return null;
		if (t.name == name || (name.Contains("/") && ("/" + PathOf(t)).EndsWith("/" + name))) return t.gameObject;
		foreach (Transform c in t) { GameObject f = Find(c, name); if (f != null) return f; }
		return null;
	}

	static IEnumerable<GameObject> Roots()
	{
		return ((GameObject[])UnityEngine.Object.FindObjectsOfType(typeof(GameObject))).Where(g => g.transform.parent == null);
	}

	void Tree(Transform t, string indent)
	{
		string comps = string.Join(", ", t.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name));
		m_Out.WriteLine(indent + t.name + (comps.Length > 0 ? " [" + comps + "]" : ""));
		foreach (Transform c in t) if (c.gameObject.activeSelf) Tree(c, indent + "  ");
	}

	/// <summary>The object's path; a name shared with an earlier sibling gets its place, as name[2]; a
	/// copy of a prefab showing a frame (resource frames) gets the frame's name, as name{wood}.</summary>
	static string PathOf(Transform t)
	{
		string name = t.name;
		FrameAssist frames = t.GetComponent<FrameAssist>();
		SpriteRenderer sprite = t.GetComponent<SpriteRenderer>();
		if (t.parent == null && frames != null && sprite != null && sprite.sprite != null && name.EndsWith("(Clone)"))
			return name + "{" + sprite.sprite.name + "}";
		if (t.parent != null)
		{
			int same = 0;
			foreach (Transform s in t.parent) { if (s == t) break; if (s.name == t.name) same++; }
			if (same > 0) name += "[" + (same + 1) + "]";
		}
		return t.parent == null ? name : PathOf(t.parent) + "/" + name;
	}

	/// <summary>Every visible label with its object path: active, renderer on, not fully transparent.</summary>
	public static List<KeyValuePair<string, string>> VisibleTexts()
	{
		List<KeyValuePair<string, string>> r = new List<KeyValuePair<string, string>>();
		foreach (TMPro.TextMeshPro t in UnityEngine.Object.FindObjectsOfType<TMPro.TextMeshPro>())
		{
			Renderer rend = t.GetComponent<Renderer>();
			if (!t.enabled || (rend != null && !rend.enabled) || t.color.a <= 0 || string.IsNullOrEmpty(t.text)) continue;
			r.Add(new KeyValuePair<string, string>(PathOf(t.transform), t.text.Replace("\n", "\\n")));
		}
		foreach (UnityEngine.UI.Text t in UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>())
			if (t.enabled && !string.IsNullOrEmpty(t.text)) r.Add(new KeyValuePair<string, string>(PathOf(t.transform), t.text));
		return r;
	}

	/// <summary>Prints what changed since the last report: the scene, the messages logged, the texts.</summary>
	void Report()
	{
		if (Application.loadedLevelName != m_Scene) { m_Scene = Application.loadedLevelName; m_Out.WriteLine("scene " + m_Scene); }
		List<string> lines = UnityEngine.Debug.Lines;
		for (; m_LogSeen < lines.Count; m_LogSeen++) m_Out.WriteLine("log " + lines[m_LogSeen]);
		Dictionary<string, string> now = new Dictionary<string, string>();
		foreach (KeyValuePair<string, string> t in VisibleTexts()) now[t.Key] = t.Value;
		foreach (KeyValuePair<string, string> t in now)
		{
			string old;
			if (!m_Texts.TryGetValue(t.Key, out old) || old != t.Value) m_Out.WriteLine("text " + t.Key + ": " + t.Value);
		}
		foreach (string k in m_Texts.Keys) if (!now.ContainsKey(k)) m_Out.WriteLine("hidden " + k);
		m_Texts = now;
	}
}
