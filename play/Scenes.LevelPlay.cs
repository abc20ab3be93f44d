// The level's play, laid out from the level's row in config/levelManager and the objects' rows in
// config/balance (no layout file per level): a grid of fields (a river down one column on levels
// with water), the Van with the level's characters, for each goal "type id count" that many objects
// of that balance id, the stands the *StandLev columns name, the Background, and IngameMenu's
// prefabs for play (cost tooltip, indicator, choice menu, resource frames and images, progress bar,
// path indicator with its dots, chain tick).
using System;
using System.Collections.Generic;
using UnityEngine;
using static SceneKit;

public static partial class Scenes
{
	// The grid: Cols x Rows fields Step world units apart, centred on the origin. The Van stands left
	// of the middle row; on levels with water the river runs down column RiverCol.
	const int Cols = 13, Rows = 7, RiverCol = 9, MidRow = 3;
	const float Step = 80f, ObjSize = 60f;

	/// <summary>The level being laid out.</summary>
	class Layout
	{
		public LevelManager.LevelData Data;
		public Field[,] Grid = new Field[Cols, Rows];
		/// <summary>Free land fields for objects, nearest to the middle first; East: across the river.</summary>
		public List<Field> West = new List<Field>(), East = new List<Field>();
		public List<Stand> Stands = new List<Stand>();
		public bool HasPier { get { return Data.PierLev > 0; } }

		/// <summary>The next free field on the side asked for (across the river only with a pier).</summary>
		public Vector3 Take(bool east)
		{
			List<Field> side = east && HasPier && East.Count > 0 ? East : West;
			Field f = side[0];
			side.RemoveAt(0);
			return f.transform.position;
		}
	}

	/// <summary>How an object of a balance id is built; ids not listed (and not ending in "plant") are
	/// plain obstacles. A kind of object is added here.</summary>
	static readonly Dictionary<string, Func<string, Layout, GameObject>> ObjectKinds = new Dictionary<string, Func<string, Layout, GameObject>>
	{
		{ "pier", PierObj },
		{ "pump", PumpObj },
		{ "oil", OilObj },
		{ "powerup", PowerUpObj },
		{ "ghost", GhostHomeObj },
		{ "demostand", (id, level) => SpecialStandObj(id, level, typeof(Demostand)) },
		{ "diverstand", (id, level) => SpecialStandObj(id, level, typeof(DiverStand)) },
	};

	/// <summary>The creatures that the level's VanCharacters name, by balance id.</summary>
	static readonly Dictionary<string, Type> Characters = new Dictionary<string, Type>
	{
		{ "worker", typeof(Worker) },
		{ "waterguy", typeof(Waterguy) },
	};

	// GeneralStandLev is the level of the demolition and diver stands, which goals name.
	static readonly string[] StandKinds = { "Wood", "Seed", "Tool", "Rock", "Cash", "Water", "Worker", "Blank" };

	static void LevelPlay()
	{
		// The LevelManager wakes once the scene is built: the builder reads the level row as it will.
		Layout level = new Layout { Data = Singleton<LevelManager>.Instance.getLevelData(Application.loadedLevelName) };
		PlayPrefabs(UnityEngine.Object.FindObjectOfType<IngameMenu>());

		// The world is seen by the main camera; the GUI camera (nearer, lower z) is asked first.
		Camera main = UnityEngine.Camera.main;
		main.transform.position = new Vector3(0, 0, -5);
		main.cullingMask = ~(1 << LayerMask.NameToLayer("Gui"));
		main.gameObject.AddComponent<SortedRaycast>();

		Grid(level);
		GameObject van = Obj("Van", null, new Vector3(-(Cols / 2 + 1) * Step, 0, 0), typeof(Van));
		Sprite(van, ObjSize * 1.5f, ObjSize);
		Vector3 home = level.Grid[0, MidRow].transform.position + new Vector3(0, 0, -1);
		Dictionary<string, int> count = new Dictionary<string, int>();
		foreach (string id in level.Data.VanCharacters)
		{
			Type kind;
			if (!Characters.TryGetValue(id, out kind)) continue;
			int n;
			count.TryGetValue(id, out n);
			count[id] = ++n;
			GameObject c = Obj(id + n, null, home);
			Sprite(c, 30, 40);
			CreatureBase creature = (CreatureBase)c.AddComponent(kind);
			creature.m_BalanceID = id;
			// Across the water only where a built pier joins it to the land (Field.isWaterBlocking).
			creature.m_CanTravelOnWater = level.HasPier;
		}

		foreach (string kind in StandKinds)
		{
			int lev = (int)typeof(LevelManager.LevelData).GetField(kind + "StandLev").GetValue(level.Data);
			if (lev > 0) level.Stands.Add(StandObj(kind, lev, level));
		}

		// Each goal's objects (goals on the same id share them: "grow tulipplant 2" and "water
		// tulipplant 2" are two tulips); on a level with a pier, the last one waits across the river.
		List<string> ids = new List<string>();
		Dictionary<string, int> wanted = new Dictionary<string, int>();
		foreach (string goal in level.Data.Goal)
		{
			string[] g = goal.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (g.Length < 3) continue;
			if (!wanted.ContainsKey(g[1])) ids.Add(g[1]);
			int had;
			wanted.TryGetValue(g[1], out had);
			wanted[g[1]] = Math.Max(had, Utils.ToInt(g[2], 0));
		}
		foreach (string id in ids)
		{
			// A pier goal counts the levels built on the one pier.
			int n = id == "pier" ? 1 : wanted[id];
			Func<string, Layout, GameObject> build;
			for (int i = 0; i < n; i++)
			{
				GameObject o = ObjectKinds.TryGetValue(id, out build) ? build(id, level) : null;
				if (o == null) o = id.EndsWith("plant") ? LevelObj(id, level.Take(false), 8, typeof(Plant)) : PlainObj(id, level.Take(i == n - 1 && n > 1), typeof(Obstacle));
				o.name = id + (i + 1);
			}
		}
		LevelCreatures(level);

		GameObject bg = Obj("Background", null, new Vector3(0, 0, 10));
		Sprite(bg, (Cols + 3) * Step, (Rows + 3) * Step);
		Material water = bg.renderer.material;
		water.SetTexture("_WaterTex", new Texture { name = "water", width = 512, height = 384 });
		water.SetFloat("_WaterTilesX", 4);
		water.SetFloat("_WaterTilesY", 3);
		water.SetFloat("_WaterFrames", 8);
		bg.AddComponent<Background>();
	}

	/// <summary>The fields, named field&lt;column&gt;_&lt;row&gt;; the object slots in a checkerboard, so
	/// that objects never wall a field in.</summary>
	static void Grid(Layout level)
	{
		GameObject root = Obj("Fields", null);
		List<Field> slots = new List<Field>();
		for (int c = 0; c < Cols; c++)
			for (int r = 0; r < Rows; r++)
			{
				bool water = level.Data.HasWater && c == RiverCol;
				GameObject go = Obj("field" + c + "_" + r, root.transform, new Vector3((c - Cols / 2) * Step, (r - Rows / 2) * Step, 5));
				Sprite(go, Step, Step).sprite.name = water ? "water" : "land";
				Field f = go.AddComponent<Field>();
				f.m_IsWater = water;
				f.m_IsHome = c == 0 && r == MidRow;
				level.Grid[c, r] = f;
				if (!water && c >= 2 && (c + r) % 2 == 1) slots.Add(f);
			}
		Vector3 middle = level.Grid[(RiverCol + 1) / 2, MidRow].transform.position;
		slots.Sort((a, b) => Vector3.Distance(a.transform.position, middle).CompareTo(Vector3.Distance(b.transform.position, middle)));
		foreach (Field f in slots)
		{
			int col = Mathf.RoundToInt(f.transform.position.x / Step) + Cols / 2;
			(level.Data.HasWater && col > RiverCol ? level.East : level.West).Add(f);
		}
	}

	/// <summary>A level object: sprite frames (0 = to act on), collider, balance id, then its parts.</summary>
	static GameObject PlainObj(string id, Vector3 at, params Type[] parts)
	{
		return LevelObj(id, at, 2, parts);
	}

	static GameObject LevelObj(string id, Vector3 at, int frames, params Type[] parts)
	{
		GameObject go = Obj(id, null, at);
		FrameAssist fa = go.AddComponent<FrameAssist>();
		fa.Frames = Frames(id + "_", frames, ObjSize, ObjSize);
		float h = ObjSize / 2;
		fa.Points = new[] { new FrameAssist.ColliderPolygons(new[] { new Vector2(-h, -h), new Vector2(h, -h), new Vector2(h, h), new Vector2(-h, h) }) };
		Sprite(go, ObjSize, ObjSize).sprite = fa.Frames[0];
		Box(go, ObjSize, ObjSize);
		go.AddComponent<LevelObject>().m_BalanceID = id;
		foreach (Type t in parts) go.AddComponent(t);
		return go;
	}

	static Stand StandObj(string kind, int maxLevel, Layout level)
	{
		Stand s = LevelObj(kind.ToLowerInvariant() + "stand", level.Take(false), maxLevel + 1, typeof(Stand)).GetComponent<Stand>();
		s.name += "1";
		s.m_StandKind = kind;
		int type = Array.IndexOf(Enum.GetNames(typeof(ResourceType)), kind);
		s.m_ResourceType = type >= 0 ? (ResourceType)Enum.GetValues(typeof(ResourceType)).GetValue(type) : ResourceType.Wood;
		return s;
	}

	/// <summary>A demolition (TNT) or diver (oxygen) stand, built up to the level's GeneralStandLev.</summary>
	static GameObject SpecialStandObj(string id, Layout level, Type kind)
	{
		GameObject go = LevelObj(id, level.Take(false), level.Data.GeneralStandLev + 1, kind);
		go.GetComponent<Stand>().m_StandKind = "General";
		return go;
	}

	/// <summary>The pier on the river in the Van's row, its boats moored beside it, and its icons.</summary>
	static GameObject PierObj(string id, Layout level)
	{
		if (!level.Data.HasWater) return null;
		GameObject go = LevelObj(id, level.Grid[RiverCol, MidRow].transform.position, level.Data.PierLev + 1, typeof(Pier));
		Pier pier = go.GetComponent<Pier>();
		pier.m_BuildIcon = Obj("buildIcon", go.transform, new Vector3(0, ObjSize / 2, -1));
		Sprite(pier.m_BuildIcon, 20, 20);
		pier.m_UpgradeIcon = Obj("upgradeIcon", go.transform, new Vector3(0, ObjSize / 2, -1));
		Sprite(pier.m_UpgradeIcon, 20, 20);
		pier.m_BoatBase = new Boat[level.Data.PierLev];
		for (int i = 0; i < pier.m_BoatBase.Length; i++)
		{
			int row = MidRow + (i % 2 == 0 ? i / 2 + 1 : -(i / 2 + 1));
			GameObject boat = Obj("boat" + (i + 1), null, level.Grid[RiverCol, row].transform.position + new Vector3(0, 0, -1));
			Sprite(boat, ObjSize, ObjSize / 2);
			pier.m_BoatBase[i] = boat.AddComponent<Boat>();
		}
		return go;
	}

	/// <summary>A pump to build; once built, its spawner gives the water guy water to carry.</summary>
	static GameObject PumpObj(string id, Layout level)
	{
		GameObject go = PlainObj(id, level.Take(false), typeof(Pump), typeof(WaterSpawner));
		GameObject icon = Obj("buildIcon", go.transform, new Vector3(0, ObjSize / 2, -1));
		Sprite(icon, 20, 20);
		go.GetComponent<Pump>().m_BuildIcon = icon;
		Obj("waterEffect", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>().playOnAwake = false;
		return go;
	}

	/// <summary>An oil spill: its look is its particles, its sprite stays hidden.</summary>
	static GameObject OilObj(string id, Layout level)
	{
		GameObject go = PlainObj(id, level.Take(false), typeof(OilSpill));
		Obj("oilA", go.transform, typeof(ParticleSystem));
		Obj("oilB", go.transform, typeof(ParticleSystem));
		return go;
	}

	/// <summary>A power-up stand beside the level's first stand, which its worker boosts by one.</summary>
	static GameObject PowerUpObj(string id, Layout level)
	{
		if (level.Stands.Count == 0) return null;
		GameObject go = PlainObj(id, level.Take(false), typeof(PowerUpStand));
		Obj("powerPulse", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>().playOnAwake = false;
		PowerUpStand p = go.GetComponent<PowerUpStand>();
		p.m_ConnectedStand = level.Stands[0];
		p.m_PowerUpValue = 1;
		return go;
	}

	/// <summary>IngameMenu's prefabs for play.</summary>
	static void PlayPrefabs(IngameMenu menu)
	{
		menu.m_ResFramesPosition = new Vector2(0, Screen.height / 2f - 40);
		menu.m_ResFramePrefab = Engine.Prefab(() =>
		{
			GameObject f = GuiObj("resFrame", typeof(GuiBehavior), typeof(ResFrame));
			f.AddComponent<FrameAssist>().Frames = ResourceIcons();
			Label("count", f.transform);
			GameObject red = GuiObj("resRedFrame", typeof(GuiBehavior));
			red.AddComponent<FrameAssist>().Frames = ResourceIcons();
			red.transform.SetParent(f.transform, false);
			return f;
		});
		menu.m_CostTooltipPrefab = Engine.Prefab(() =>
		{
			GameObject t = GuiObj("costTooltip", typeof(CostTooltip));
			foreach (string part in new[] { "title", "cost", "gain", "problem" }) Label(part, t.transform);
			CostTooltip tip = t.GetComponent<CostTooltip>();
			tip.m_BackgroundGreenPrefab = Engine.Prefab(() => GuiObj("backgroundGreen", typeof(GuiResizable)));
			tip.m_BackgroundRedPrefab = Engine.Prefab(() => GuiObj("backgroundRed", typeof(GuiResizable)));
			tip.m_ResourcePrefab = Engine.Prefab(() => { GameObject r = GuiObj("resource", typeof(GuiBehavior)); r.AddComponent<FrameAssist>().Frames = Frames("icon", 19, 30, 30); Label("amount", r.transform); return r; });
			return t;
		});
		menu.m_IndicatorPrefab = Engine.Prefab(() =>
		{
			GameObject i = Obj("indicator", null);
			Sprite(i, ObjSize, 10);
			Indicator ind = i.AddComponent<Indicator>();
			ind.m_GreenColor = Color.green;
			ind.m_YellowColor = Color.yellow;
			ind.m_RedColor = Color.red;
			return i;
		});
		menu.m_ChoiceMenuPrefab = Engine.Prefab(() =>
		{
			GameObject c = GuiObj("choiceMenu", typeof(ChoiceMenu));
			for (int i = 1; i <= 3; i++)
			{
				GameObject b = GuiObj("choice" + i, typeof(GuiBehavior));
				Box(b, 70, 70);
				Label("label", b.transform, i.ToString());
				b.transform.SetParent(c.transform, false);
			}
			Layer(c, "Gui");
			return c;
		});
		menu.m_ProgressBarPrefab = Engine.Prefab(() =>
		{
			GameObject p = Obj("progressBar", null, typeof(SpriteRenderer));
			Sprite(p, 60, 10);
			Sprite(Obj("GoldenBar", p.transform), 56, 6);
			p.AddComponent<ProgressBar>();
			return p;
		});
		menu.m_PathIndicatorPrefab = Engine.Prefab(() =>
		{
			GameObject p = Obj("pathIndicator", null);
			p.AddComponent<PathIndicator>().m_PathDotPrefab = Engine.Prefab(() => { GameObject d = Obj("pathDot", null); Sprite(d, 8, 8); d.AddComponent<PathDot>(); return d; });
			return p;
		});
		menu.m_ChainTickPrefab = Engine.Prefab(() => { GameObject t = Obj("chainTick", null); Sprite(t, 20, 20); t.AddComponent<FrameAssist>().Frames = Frames("chainTick", 2, 20, 20); return t; });
		menu.m_ResourceImage = Engine.Prefab(() =>
		{
			GameObject r = Obj("resourceImage", null);
			Sprite(r, 30, 30);
			r.AddComponent<FrameAssist>().Frames = Frames("icon", 19, 30, 30);
			r.AddComponent<ResourceImage>();
			Label("amount", r.transform);
			return r;
		});
		menu.m_SpawnResDist = 40;
		menu.m_SpawnResFadeIn = 0.2f;
		menu.m_SpawnResVisible = 1f;
		menu.m_SpawnResFadeOut = 0.5f;
	}

	/// <summary>The resource frames' icons, by ResourceType: wood, seed, tool, rock, cash.</summary>
	static Sprite[] ResourceIcons()
	{
		string[] names = { "wood", "seed", "tool", "rock", "cash" };
		Sprite[] icons = new Sprite[names.Length];
		for (int i = 0; i < names.Length; i++) icons[i] = Blank(names[i], 60, 40);
		return icons;
	}
}
