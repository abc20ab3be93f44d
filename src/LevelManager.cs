/*
 * Reads level settings from the config/levelManager spreadsheet, one row per level on the first
 * sheet, with the level id in the first cell and the fields after it in a fixed order. Awake
 * parses only the row whose id equals the loaded scene name into CurrentLevel. GetById lazily
 * parses every row into a cache on first use. Both parsers read the same columns in the same order
 * as LevelData, so any column change must be made in both and in the class.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelManager : Singleton<LevelManager>
{
    /// <summary>
    /// Name of the scene that was loaded when Awake ran, used as the row key.
    /// </summary>
    private string m_LevelID;
    /// <summary>
    /// Null when no row matches the scene name.
    /// </summary>
    private LevelData m_CurrentLevel;
    protected string _source = "config/levelManager";
    /// <summary>
    /// Filled by Load on the first GetById call. An empty cache triggers another load.
    /// </summary>
    protected Dictionary<string, LevelData> _data = new Dictionary<string, LevelData>();

    #region Properties

    public LevelData CurrentLevel
    {
        get { return m_CurrentLevel; }
    }


    public string LevelID
    {
        get { return m_LevelID; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Reads the spreadsheet directly rather than through the cache, so CurrentLevel does not
    /// depend on GetById having run.
    /// </summary>
    public override void Awake()
    {
        m_LevelID = Application.loadedLevelName;
        m_CurrentLevel = getLevelData(m_LevelID);
    }

    public LevelData GetById(string id)
    {
        // The first lookup parses the whole sheet. If no row survives parsing, the cache stays
        // empty and each call parses the sheet again.
        if (_data.Count == 0) Load();
        if (_data.ContainsKey(id)) return _data[id];
        return null; 
    }

    /// <summary>
    /// Scans the first sheet for the first row whose id cell equals levelID, case-sensitively, and
    /// returns a fresh LevelData or null. The file is read again on every call.
    /// </summary>
    public LevelData getLevelData(string levelID)
    {
        List<List<List<string>>> tabledText = Utils.ReadSpreadsheet(_source);

        // Skips the header row.
        int numberRow = 1;
        for (int i = 0, imax = tabledText[0].Count; i < imax; ++i)
        {
            if (numberRow > 0)
            {
                numberRow--;
                continue;
            }

            // Rows under 42 cells are skipped. The initializer below then reads 53 consecutive
            // cells, id included, in LevelData field order.
            if (tabledText[0][i].Count < 42) continue;
            int numberColumn = 0;
            // numberColumn advances on every read, and object initializers run in written order,
            // so each field's column is its position. Soundtrack is column 1, the five Goal
            // entries are columns 6 to 10, and GameCenterLeaderbordId is column 52. Inserting or
            // moving a field shifts every later column.
            string possibleKey = tabledText[0][i][numberColumn++];
            if (possibleKey != levelID) continue;
         
            // HasWater is true only for the value 1. VanCharacters splits on single spaces, so an
            // empty cell gives one empty string and doubled spaces give empty entries. Reward
            // tiers are parsed as floats, while mana and stand levels are integers.
            LevelData level = new LevelData
            {
                Soundtrack = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                Head = tabledText[0][i][numberColumn++],
                Ambient = tabledText[0][i][numberColumn++],
                Time = tabledText[0][i][numberColumn++],
                Expert = tabledText[0][i][numberColumn++],
                Goal = new string[]
                {
                    tabledText[0][i][numberColumn++],
                    tabledText[0][i][numberColumn++],
                    tabledText[0][i][numberColumn++],
                    tabledText[0][i][numberColumn++],
                    tabledText[0][i][numberColumn++]
                },
                BonusDesignGoal = tabledText[0][i][numberColumn++],
                SpecialValue = tabledText[0][i][numberColumn++],
                WoodMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                SeedMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                ToolMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                RockMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                CashMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                WaterMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                DefaultCreature = tabledText[0][i][numberColumn++],
                Prev = tabledText[0][i][numberColumn++],
                Next = tabledText[0][i][numberColumn++],
                VanLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                VanCharacters = tabledText[0][i][numberColumn++].Split(' '),
                WoodStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                SeedStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                ToolStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                RockStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                CashStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                WaterStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                PierLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                WorkerStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                GeneralStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                AvailablePlants = tabledText[0][i][numberColumn++],
                BlankStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                UnlockedBonuses = tabledText[0][i][numberColumn++],
                HasWater = Utils.ToInt( tabledText[0][i][numberColumn++], 0) == 1,
                WaterBlend = tabledText[0][i][numberColumn++],
                WaterPan = tabledText[0][i][numberColumn++],
                WaterTileSize = tabledText[0][i][numberColumn++],
                WaterAnimationSpeed = tabledText[0][i][numberColumn++],
                RewardBronze = Utils.ToFloat(tabledText[0][i][numberColumn++]),
                RewardSilver = Utils.ToFloat(tabledText[0][i][numberColumn++]),
                RewardGold = Utils.ToFloat(tabledText[0][i][numberColumn++]),
                RewardBonus = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                DevScore = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                IntroDialogue = tabledText[0][i][numberColumn++],
                OutroDialogue = tabledText[0][i][numberColumn++],
                VandalsMaxCount = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                HappyEnd = Utils.ToBool(tabledText[0][i][numberColumn++]),
                GoogleLeaderbordId = tabledText[0][i][numberColumn++],
                AmazonLeaderbordId = tabledText[0][i][numberColumn++],
                GameCenterLeaderbordId = tabledText[0][i][numberColumn++]
            };
            
            
            return level;
        }
        // No row carried the requested id.
        return null;
    }


    /// <summary>
    /// Rebuilds the whole cache from the first sheet. It clears first, so a repeat call does not
    /// mix old and new rows.
    /// </summary>
    private void Load()
    {
        _data.Clear();
        List<List<List<string>>> tabledText = Utils.ReadSpreadsheet(_source);

        int numberRow = 1;
        for (int i = 0, imax = tabledText[0].Count; i < imax; ++i)
        {
            if (numberRow > 0)
            {
                numberRow--;
                continue;
            }

            if (tabledText[0][i].Count < 42) continue;
            int numberColumn = 0;
            string levelID = tabledText[0][i][numberColumn++];
            // An empty id stops parsing, so rows after the first blank id are never cached. Rows
            // that are merely too short are skipped and parsing goes on.
            if (levelID == string.Empty) break;
            LevelData level = new LevelData
            {
                Soundtrack = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                Head = tabledText[0][i][numberColumn++],
                Ambient = tabledText[0][i][numberColumn++],
                Time = tabledText[0][i][numberColumn++],
                Expert = tabledText[0][i][numberColumn++],
                Goal = new string[]
                {
                    tabledText[0][i][numberColumn++],
                    tabledText[0][i][numberColumn++],
                    tabledText[0][i][numberColumn++],
                    tabledText[0][i][numberColumn++],
                    tabledText[0][i][numberColumn++]
                },
                BonusDesignGoal = tabledText[0][i][numberColumn++],
                SpecialValue = tabledText[0][i][numberColumn++],
                WoodMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                SeedMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                ToolMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                RockMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                CashMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                WaterMana = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                DefaultCreature = tabledText[0][i][numberColumn++],
                Prev = tabledText[0][i][numberColumn++],
                Next = tabledText[0][i][numberColumn++],
                VanLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                VanCharacters = tabledText[0][i][numberColumn++].Split(' '),
                WoodStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                SeedStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                ToolStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                RockStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                CashStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                WaterStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                PierLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                WorkerStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                GeneralStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                AvailablePlants = tabledText[0][i][numberColumn++],
                BlankStandLev = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                UnlockedBonuses = tabledText[0][i][numberColumn++],
                HasWater = Utils.ToInt(tabledText[0][i][numberColumn++], 0) == 1,
                WaterBlend = tabledText[0][i][numberColumn++],
                WaterPan = tabledText[0][i][numberColumn++],
                WaterTileSize = tabledText[0][i][numberColumn++],
                WaterAnimationSpeed = tabledText[0][i][numberColumn++],
                RewardBronze = Utils.ToFloat(tabledText[0][i][numberColumn++]),
                RewardSilver = Utils.ToFloat(tabledText[0][i][numberColumn++]),
                RewardGold = Utils.ToFloat(tabledText[0][i][numberColumn++]),
                RewardBonus = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                DevScore = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                IntroDialogue = tabledText[0][i][numberColumn++],
                OutroDialogue = tabledText[0][i][numberColumn++],
                VandalsMaxCount = Utils.ToInt(tabledText[0][i][numberColumn++], 0),
                HappyEnd = Utils.ToBool(tabledText[0][i][numberColumn++]),
                GoogleLeaderbordId = tabledText[0][i][numberColumn++],
                AmazonLeaderbordId = tabledText[0][i][numberColumn++],
                GameCenterLeaderbordId = tabledText[0][i][numberColumn++]
            };
            // A repeated level id makes Add throw. The cache then keeps only the rows before it,
            // and since it is no longer empty, GetById will not reload.
            _data.Add(levelID, level);
        }
    }

    #endregion Methods

    #region LevelData
    /// <summary>
    /// Field bag whose declaration order mirrors the spreadsheet columns read by both parsers.
    /// </summary>
    public class LevelData
    {
        public int Soundtrack;
        public string Head;
        public string Ambient;
        public string Time;
        public string Expert;
        /// <summary>
        /// Five raw goal cells from columns 6 to 10, stored unparsed.
        /// </summary>
        public string[] Goal;
        public string BonusDesignGoal;
        public string SpecialValue;
        public int WoodMana;
        public int SeedMana;
        public int ToolMana;
        public int RockMana;
        public int CashMana;
        public int WaterMana;
        public string DefaultCreature;
        public string Prev;
        public string Next;
        public int VanLev;
        public string[] VanCharacters;
        public int WoodStandLev;
        public int SeedStandLev;
        public int ToolStandLev;
        public int RockStandLev;
        public int CashStandLev;
        public int WaterStandLev;
        public int PierLev;
        public int WorkerStandLev;
        public int GeneralStandLev;
        public string AvailablePlants;
        public int BlankStandLev;
        public string UnlockedBonuses;
        public bool HasWater;
        public string WaterBlend;
        public string WaterPan;
        public string WaterTileSize;
        public string WaterAnimationSpeed;
        public float RewardBronze;
        public float RewardSilver;
        public float RewardGold;
        public int RewardBonus;
        public int DevScore;
        public string IntroDialogue;
        public string OutroDialogue;
        public int VandalsMaxCount;
        public bool HappyEnd;
        public string GoogleLeaderbordId;
        public string AmazonLeaderbordId;
        public string GameCenterLeaderbordId;
    }
    #endregion LevelData
}
