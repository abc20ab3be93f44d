using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's balance table (Resources config/balance): trophies, villa upgrades and level objects
/// with the creatures that walk among them. Read once, on first use.
/// </summary>
public class BalanceManager : Singleton<BalanceManager>
{
	#region Data types

	public class TrophyData
	{
		public string TrophyRealID;
		public string GoogleId;
		public string GameCircleId;
		/// <summary>The count that earns the top tier; the denominator of the progress.</summary>
		public float TrophyForGold;
	}

	public class VillaData
	{
		public string Id;
		public int UpgradeCost;
		/// <summary>Layers the upgrade hides; "" when none.</summary>
		public string UpgradeHideLayers;
		/// <summary>Where the buy icon goes; null to keep it where it is.</summary>
		public Vector2? UpgradeIconPosition;
		/// <summary>Counts towards the wedding readiness.</summary>
		public bool UpgradeWeddingReadiness;
	}

	/// <summary>
	/// The balance of a creature: how fast it walks and how often it does something of its own
	/// instead of a random move.
	/// </summary>
	public class CreatureData
	{
		public float Speed;
		public float ActionChance;
		public string RandomBehavior;
	}

	/// <summary>
	/// One row of the objects sheet. A level object reads it as LevelObject.Balance; a creature reads
	/// the same row for its speed and behaviour.
	/// </summary>
	public class ObjectData : CreatureData
	{
		public const int COSTS_COUNT = 5;
		public const int SPECIAL_COSTS_COUNT = 6;

		public string Id;
		public string BaseId;
		/// <summary>"cantOpen", "water" or "".</summary>
		public string SpecialTag;
		public string WorkAnim;
		public int Score;
		public int Water;
		public int ActorCount;
		public Vector2 IndicatorOffset;
		public float IndicatorWidthSizeMod;
		/// <summary>By ResourceType 0..4; negative is a cost, positive a gain. Shared: copy before changing.</summary>
		public int[] Costs = new int[COSTS_COUNT];
		/// <summary>By SpecialResourceType. Shared: copy before changing.</summary>
		public int[] SpecialCosts = new int[SPECIAL_COSTS_COUNT];
		/// <summary>The workers the job needs, by type. Shared: copy before changing.</summary>
		public Dictionary<HumanResourceType, int> Creatures = new Dictionary<HumanResourceType, int>();
	}

	#endregion Data types

	#region Variables

	private const int SHEET_TROPHIES = 0;
	private const int SHEET_VILLA = 1;
	private const int SHEET_OBJECTS = 2;

	protected string m_Source = "config/balance";

	private bool m_Loaded = false;
	private Dictionary<string, TrophyData> m_Trophy = new Dictionary<string, TrophyData>();
	private Dictionary<string, VillaData> m_Villa = new Dictionary<string, VillaData>();
	private Dictionary<string, ObjectData> m_Objects = new Dictionary<string, ObjectData>();

	#endregion Variables

	#region Properties

	public IDictionary<string, TrophyData> Trophy
	{
		get
		{
			Load();
			return m_Trophy;
		}
	}

	public IDictionary<string, VillaData> Villa
	{
		get
		{
			Load();
			return m_Villa;
		}
	}

	public IDictionary<string, ObjectData> Objects
	{
		get
		{
			Load();
			return m_Objects;
		}
	}

	#endregion Properties

	#region Methods

	/// <summary>
	/// Never null: a trophy missing from the table is logged and answered with a placeholder of one
	/// step to the top tier, so that progress reports do not break.
	/// </summary>
	public TrophyData GetTrophyByRealId(string realId)
	{
		Load();
		TrophyData data;
		if (realId != null && m_Trophy.TryGetValue(realId, out data))
			return data;

		Debug.LogError("BalanceManager::GetTrophyByRealId ERROR: trophy '" + realId + "' not found!");
		data = new TrophyData { TrophyRealID = realId, GoogleId = realId, GameCircleId = realId, TrophyForGold = 1f };
		if (realId != null)
			m_Trophy[realId] = data;
		return data;
	}

	/// <summary>The villa upgrade with the id, or null.</summary>
	public VillaData GetVillaById(string id)
	{
		Load();
		VillaData data;
		if (id != null && m_Villa.TryGetValue(id, out data))
			return data;
		return null;
	}

	/// <summary>The villa upgrade named like the object (a "(Clone)" suffix is ignored), or null.</summary>
	public VillaData GetVillaData(GameObject go)
	{
		if (go == null)
			return null;
		return GetVillaById(StripClone(go.name));
	}

	/// <summary>The object row with the balance id, or null.</summary>
	public ObjectData GetObjectData(string id)
	{
		Load();
		ObjectData data;
		if (id != null && m_Objects.TryGetValue(id, out data))
			return data;
		return null;
	}

	/// <summary>The creature balance of the row with the id, or null.</summary>
	public CreatureData GetCreatureData(string id)
	{
		return GetObjectData(id);
	}

	private static string StripClone(string name)
	{
		const string CLONE = "(Clone)";
		while (name.EndsWith(CLONE))
			name = name.Substring(0, name.Length - CLONE.Length).TrimEnd();
		return name;
	}

	// LOAD BALANCE TABLE
	//---------------------------------------------------
	private void Load()
	{
		if (m_Loaded)
			return;
		m_Loaded = true;

		List<List<List<string>>> tabledText = Utils.ReadSpreadsheet(m_Source);
		if (tabledText.Count <= SHEET_OBJECTS)
			Debug.LogError("BalanceManager::Load ERROR: '" + m_Source + "' needs three sheets (trophies, villa, objects), found " + tabledText.Count);

		if (tabledText.Count > SHEET_TROPHIES)
			LoadTrophies(tabledText[SHEET_TROPHIES]);
		if (tabledText.Count > SHEET_VILLA)
			LoadVilla(tabledText[SHEET_VILLA]);
		if (tabledText.Count > SHEET_OBJECTS)
			LoadObjects(tabledText[SHEET_OBJECTS]);
	}

	// TrophyRealID, GoogleId, GameCircleId, TrophyForGold
	private void LoadTrophies(List<List<string>> sheet)
	{
		for (int i = 1; i < sheet.Count; i++)
		{
			List<string> row = sheet[i];
			string id = row[0].Trim();
			if (id == string.Empty || m_Trophy.ContainsKey(id))
				continue;

			m_Trophy.Add(id, new TrophyData
			{
				TrophyRealID = id,
				GoogleId = Cell(row, 1),
				GameCircleId = Cell(row, 2),
				TrophyForGold = Utils.ToFloat(Cell(row, 3))
			});
		}
	}

	// Id, UpgradeCost, UpgradeHideLayers, UpgradeIconPosition, UpgradeWeddingReadiness
	private void LoadVilla(List<List<string>> sheet)
	{
		for (int i = 1; i < sheet.Count; i++)
		{
			List<string> row = sheet[i];
			string id = row[0].Trim();
			if (id == string.Empty || m_Villa.ContainsKey(id))
				continue;

			string iconPosition = Cell(row, 3);
			m_Villa.Add(id, new VillaData
			{
				Id = id,
				UpgradeCost = Utils.ToInt(Cell(row, 1), 0),
				UpgradeHideLayers = Cell(row, 2),
				UpgradeIconPosition = iconPosition == string.Empty ? (Vector2?)null : Utils.ToVector2(iconPosition),
				UpgradeWeddingReadiness = Utils.ToBool(Cell(row, 4))
			});
		}
	}

	// Id, BaseId, SpecialTag, WorkAnim, Score, Water, ActorCount, IndicatorOffset, IndicatorWidthSizeMod,
	// Speed, ActionChance, RandomBehavior, Costs, SpecialCosts, Creatures
	private void LoadObjects(List<List<string>> sheet)
	{
		for (int i = 1; i < sheet.Count; i++)
		{
			List<string> row = sheet[i];
			string id = row[0].Trim();
			if (id == string.Empty || m_Objects.ContainsKey(id))
				continue;

			string baseId = Cell(row, 1);
			ObjectData data = new ObjectData
			{
				Id = id,
				BaseId = baseId == string.Empty ? id : baseId,
				SpecialTag = Cell(row, 2),
				WorkAnim = Cell(row, 3),
				Score = Utils.ToInt(Cell(row, 4), 0),
				Water = Utils.ToInt(Cell(row, 5), 0),
				ActorCount = Utils.ToInt(Cell(row, 6), 0),
				IndicatorOffset = Utils.ToVector2(Cell(row, 7)),
				IndicatorWidthSizeMod = Utils.ToFloat(Cell(row, 8)),
				Speed = Utils.ToFloat(Cell(row, 9)),
				ActionChance = Utils.ToFloat(Cell(row, 10)),
				RandomBehavior = Cell(row, 11),
				Costs = ToInts(Cell(row, 12), ObjectData.COSTS_COUNT),
				SpecialCosts = ToInts(Cell(row, 13), ObjectData.SPECIAL_COSTS_COUNT),
				Creatures = ToCreatures(id, Cell(row, 14))
			};
			m_Objects.Add(id, data);
		}
	}

	private static string Cell(List<string> row, int index)
	{
		return index < row.Count ? row[index].Trim() : string.Empty;
	}

	/// <summary>Space-separated whole numbers into an array of the size; missing ones are 0.</summary>
	private static int[] ToInts(string text, int size)
	{
		int[] result = new int[size];
		string[] parts = text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < parts.Length && i < size; i++)
			result[i] = Utils.ToInt(parts[i], 0);
		return result;
	}

	/// <summary>"type count" pairs of HumanResourceType names, e.g. "Worker1 2 YndikatLeader 1".</summary>
	private static Dictionary<HumanResourceType, int> ToCreatures(string id, string text)
	{
		Dictionary<HumanResourceType, int> result = new Dictionary<HumanResourceType, int>();
		string[] parts = text.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i + 1 < parts.Length; i += 2)
		{
			HumanResourceType type;
			if (!Enum.TryParse(parts[i], true, out type) || !Enum.IsDefined(typeof(HumanResourceType), type))
			{
				Debug.LogWarning("BalanceManager::Load: object '" + id + "' names an unknown creature type '" + parts[i] + "'");
				continue;
			}

			int count = Utils.ToInt(parts[i + 1], 0);
			if (count <= 0)
				continue;

			int known;
			result.TryGetValue(type, out known);
			result[type] = known + count;
		}
		return result;
	}

	#endregion Methods
}
