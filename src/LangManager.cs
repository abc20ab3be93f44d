/*
 * Holds the localized string table and the TextMeshPro fonts for the device language. The
 * constructor's Load and the public Reload both choose a localization folder from the device
 * locale, read that folder's lang spreadsheet into a case-insensitive map from id to the row's
 * remaining cells, and load the matching fonts. Reload differs only in letting a gold profile's
 * QA-selected language replace the device language, and Awake calls it only for such profiles.
 * Getters index the map by column: column 0 is plain text and column 1 goal text. GetGoalText with
 * a type and subtype assembles a goal sentence from several entries by filling placeholder tokens.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class LangManager : Singleton<LangManager>
{
    #region Variables

    [SerializeField]
    protected TextMeshProFont m_LocalTMProFont;

    [SerializeField]
    protected TextMeshProFont m_DefaultTMProFont;

    protected bool m_ForceBreakLines = false;

    /// <summary>
    /// Root prefix. LanguageCode strips it from m_LocalizationFolder to obtain the bare code.
    /// </summary>
    protected string m_ParentFolder = "localization";
    /// <summary>
    /// Used for every locale without its own case in CheckDeviceLocalization, and always as the
    /// source of the default font.
    /// </summary>
    protected string m_DefaultFolder = "localization/EN-US";
    /// <summary>
    /// Rewritten by CheckDeviceLocalization to m_ParentFolder plus a code folder such as /DE.
    /// </summary>
    protected string m_LocalizationFolder = "localization/EN-US";
    /// <summary>
    /// Spreadsheet path read by Load and Reload. CheckDeviceLocalization resets it to the chosen
    /// folder plus /lang before either one reads it.
    /// </summary>
    protected string m_Source = "localization/lang";

    protected SystemLanguage m_CurrentLanguage = SystemLanguage.Unknown;

    /// <summary>
    /// Keys compare ignoring case, so goalMore and GOALMORE reach the same row. Each value is the
    /// row without its id cell, so index 0 is the first text column.
    /// </summary>
    protected Dictionary<string, string[]> m_Data = new Dictionary<string, string[]>(System.StringComparer.OrdinalIgnoreCase);

    #endregion Variables


    /// <summary>
    /// The table is filled as soon as the instance is constructed, before Awake, which may rebuild
    /// it through Reload.
    /// </summary>
    private LangManager()
    {
        Load();
    }


    #region Properties

    public Dictionary<string, string[]> Data
    {
        get
        {
            return m_Data;
        }
    }


    public string LocalizationFolder
    {
        get
        {
            return m_LocalizationFolder;
        }
    }


    public string LanguageCode
    {
        get
        {
            // Example: localization/PT-BR loses localization and then the slash, giving PT-BR.
            // Both slash kinds are removed, so backslash paths give the same code.
            string Code = m_LocalizationFolder.Replace(m_ParentFolder, string.Empty);
            Code        = Code.Replace("\\", string.Empty);
            Code        = Code.Replace("/", string.Empty);
            return Code;
        }
    }


    public TextMeshProFont LocalTMProFont
    {
        get
        {
            return m_LocalTMProFont;
        }
    }


    public TextMeshProFont DefaultTMProFont
    {
        get
        {
            return m_DefaultTMProFont;
        }
    }


    public string LocalFolder
    {
        get { return m_LocalizationFolder; }
    }


    public SystemLanguage Language
    {
        get { return m_CurrentLanguage; }
    }


    /// <summary>
    /// Each IsX compares the language recorded by the last locale check. That language stays
    /// recorded even when it had no folder of its own and fell back to the default folder.
    /// </summary>
    public bool IsRussian
    {
        get { return Language == SystemLanguage.Russian; }
    }


    public bool IsSpanish
    {
        get { return Language == SystemLanguage.Spanish; }
    }


    public bool IsGerman
    {
        get { return Language == SystemLanguage.German; }
    }


    public bool IsFrench
    {
        get { return Language == SystemLanguage.French; }
    }


    public bool IsPortuguese
    {
        get { return Language == SystemLanguage.Portuguese; }
    }


    public bool IsPolish
    {
        get { return Language == SystemLanguage.Polish; }
    }


    public bool IsItalian
    {
        get { return Language == SystemLanguage.Italian; }
    }


    public bool IsJapanese
    {
        get { return Language == SystemLanguage.Japanese; }
    }


    public bool IsChinese
    {
        get { return Language == SystemLanguage.Chinese; }
    }


    public bool IsKorean
    {
        get { return Language == SystemLanguage.Korean; }
    }

    #endregion Properties


    #region Methods

    public override void Awake()
    {
        base.Awake();

        // Only gold profiles reload, so the QA-selected language can override the device locale.
        // Other profiles keep the table built in the constructor.
        if (Singleton<SaveManager>.Instance.IsGoldProfile)
        {
            Reload();
        }

        // Reloads both fonts from the current folders, overwriting the two serialized font fields.
        SetupFontVariables();
    }


    // RETRIEVE DATA
    //---------------------------------------------------
    private string[] GetData(string id)
    {
        // A missing id is logged and yields a one-element placeholder #id#, so GetText shows the
        // marker on screen instead of throwing.
        if (!m_Data.ContainsKey(id))
        {
            UnityEngine.Debug.LogError("LangManager::GetData ERROR: id '" + id + "' not found!");
            return new string[] { "#" + id + "#" };
        }
        return m_Data[id];
    }


    public CreditsText GetCredits(string id)
    {
        // A credits row needs four cells after its id: text, a header marker, a space-before flag
        // and a page number. Anything shorter yields null. The header marker is compared in lower
        // case, so Header and HEADER both count.
        if (!m_Data.ContainsKey(id))
            return null;

        string[] data = m_Data[id];
        if (data.Length < 4)
            return null;

        return new CreditsText()
        {
            Text = data[0],
            Header = data[1].ToLowerInvariant() == "header",
            SpaceBefore = Utils.ToBool(data[2]),
            HasPolishOrEnglishChars = Utils.ContainsPolishOrEnglishCharacters(data[0]),
            Page = Utils.ToInt(data[3], 0)
        };
    }


    public string GetText(string id)
    {
        return GetData(id)[0];
    }


    public string GetTextWithNewLines(string id)
    {
        // Turns the two-character sequence backslash-n stored in the sheet into a real platform
        // line break.
        return GetText(id).Replace("\\n", System.Environment.NewLine);
    }


    public string GetGoalText(string id)
    {
        return GetData(id)[1];
    }


    private string GetGoalNoun(string id)
    {
        // For goal subtype rows, column 0 holds the suffix of a goalNoun entry rather than display
        // text. GetGoalText follows it to the actual noun.
        return GetData(id)[0];
    }


    /// <summary>
    /// Unlike GetText, a missing id gives null and writes no log entry.
    /// </summary>
    public string GetTextOrNull(string id)
    {
        if (m_Data.ContainsKey(id))
            return m_Data[id][0];

        return null;
    }


    // GOAL DROP-IN
    //---------------------------------------------------
    public string GetGoalText(string type, string subtype, int amount, int required, bool noMore = false, bool allowNL = true)
    {
        // Builds a goal sentence from four entries. Example: type collect, subtype Wood, amount 2,
        // required 5. more becomes goalMore with AMOUNTCOMPLETE set to 2 and AMOUNTTOTAL set to 5.
        // subKey is goalcollectWood. The template comes from goalCollect, with the first letter
        // capitalized. NOUN takes goalNoun plus column 0 of subKey, and SUBTYPE takes column 1 of
        // subKey.
        string more = string.Empty;

        // A zero or negative required count is treated as one, which selects the singular key and
        // leaves out the progress text.
        if (required <= 0)
        {
            required = 1;
            more = string.Empty;
        }
        else
        if (required != 1)
        {
            more = GetGoalText("goalMore").Replace("[AMOUNTCOMPLETE]", amount.ToString());
            more = more.Replace("[AMOUNTTOTAL]", required.ToString());
        }
        else
        {
            more = string.Empty;
        }

        // The 1 suffix picks the singular variant, e.g. goalcollectWood1 when required is 1. The
        // key case does not matter because lookups ignore case.
        string subKey = "goal" + type + subtype + (required == 1 ? "1" : string.Empty);

        string noun = GetGoalNoun(subKey);

        // type must be non-empty, since its first character is read and capitalized to form the
        // template key.
        string text = GetGoalText("goal" + char.ToUpper(type[0]) + type.Substring(1));
        string sub = GetGoalText(subKey);

        text = text.Replace("[NOUN]", GetGoalText("goalNoun" + noun));
        text = text.Replace("[SUBTYPE]", sub);

        if (noMore)
        {
            text = text.Replace("[MORE]", string.Empty);
        }
        else
        {
            text = text.Replace("[MORE]", more);
        }

        if (!allowNL)
        {
            // Flattens the sentence to one line by turning each newline character into a space.
            text = text.Replace('\n', ' ');
        }

        // Collapses double spaces left where a placeholder became empty. It runs a single pass, so
        // four spaces become two.
        text = text.Replace("  ", " ");

        return text;
    }


    // LOAD LANGUAGE PACK
    //---------------------------------------------------
    private void Load()
    {
        // Picks the folder from the device locale alone, with no QA override, then reads that
        // folder's lang spreadsheet.
        m_Data.Clear();
        CheckDeviceLocalization(false);
   
        // COMMON
        //---------------------------------------------------
        List<List<List<string>>> tabledText = Utils.ReadSpreadsheet(m_Source);

        // Skips only the first row of the first sheet as a header. The counter is not reset for
        // later sheets.
        int numberRow = 1;
        for (int i = 0, imax = tabledText.Count; i < imax; ++i)
        {
            for (int j = 0; j < tabledText[i].Count; ++j)
            {
                if (numberRow > 0)
                {
                    numberRow--;
                    continue;
                }

                string content = tabledText[i][j][0];

                // Rows with an empty id are skipped and do not end the sheet.
                if (content == string.Empty)
                    continue;

                try
                {
                    // The first row wins for an id, and duplicates are compared ignoring case.
                    if (!m_Data.ContainsKey(content))
                    {
                        m_Data.Add(content, tabledText[i][j].Skip(1).ToArray());
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.Log("LangManager:Load() Exception!" + "\n" + "Dsc: " + e);
                }
            }
        }
        //---------------------------------------------------
    }


    // RELOAD LANGUAGE PACK
    //---------------------------------------------------
    public void Reload()
    {
        // Parses exactly like Load. Passing true lets a gold profile's QA-selected language
        // replace the device language before the folder is chosen.
        m_Data.Clear();
        CheckDeviceLocalization(true);
   
        // COMMON
        //---------------------------------------------------
        List<List<List<string>>> tabledText = Utils.ReadSpreadsheet(m_Source);

        int numberRow = 1;
        for (int i = 0, imax = tabledText.Count; i < imax; ++i)
        {
            for (int j = 0; j < tabledText[i].Count; ++j)
            {
                if (numberRow > 0)
                {
                    numberRow--;
                    continue;
                }

                string content = tabledText[i][j][0];

                if (content == string.Empty)
                    continue;

                try
                {
                    if (!m_Data.ContainsKey(content))
                    {
                        m_Data.Add(content, tabledText[i][j].Skip(1).ToArray());
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.Log("LangManager:Reload() Exception!" + "\n" + "Dsc: " + e);
                }
            }
        }
        //---------------------------------------------------
    }


    public void SetLocalizedFonts()
    {
    }


    public void SetLocalizedTMProFonts()
    {
        TextMeshProFont localFont = Singleton<LangManager>.Instance.LocalTMProFont;
        
        // Does nothing without a local font. Otherwise every loaded TextMeshPro object gets the
        // local font and that font's material.
        if (m_LocalTMProFont != null)
        {
            foreach (TextMeshPro txtMesh in Object.FindObjectsOfType(typeof(TextMeshPro)))
            {
                // The color is read before and written back after the font and material swap,
                // keeping each text's tint across the change.
                UnityEngine.Color32 color = txtMesh.color;

                txtMesh.font = localFont;
                txtMesh.fontSharedMaterial = localFont.material;
                txtMesh.color = color;
            }
        }
    }


    /// <summary>
    /// Through Unity's Android bridge, asks Java for the default Locale's language name in English,
    /// e.g. German. That name is parsed into a SystemLanguage and mapped to a folder, and the
    /// source path, current language and fonts are updated to match.
    /// </summary>
    private void CheckDeviceLocalization( bool CheckQATools = false )
    {
        var devicePhoneLocale = SystemLanguage.English;

        AndroidJavaClass AJC      = new AndroidJavaClass("java/util/Locale");
        AndroidJavaObject defLang = AJC.CallStatic<AndroidJavaObject>("getDefault");
        AndroidJavaObject defCon  = AJC.GetStatic<AndroidJavaObject>("US");
        string language = defLang.Call<string>("getDisplayLanguage", defCon);

        // Enum.Parse matches the English display name to the SystemLanguage member of the same
        // name. A name with no member throws, and the locale falls back to English.
        try
        {
            devicePhoneLocale = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), language);
        }
        catch
        {
            devicePhoneLocale = SystemLanguage.English;
        }

        // Overwrite language from QAToolsManager
        if (CheckQATools && Singleton<SaveManager>.Instance.IsGoldProfile)
        {
            devicePhoneLocale = Singleton<QAToolsManager>.Instance.SelectedLanguage;
        }

        // English and every language without a case end up in m_DefaultFolder. For example, Dutch
        // uses the default folder while Language still reports Dutch.
        switch (devicePhoneLocale)
        {
            case SystemLanguage.English:
                m_LocalizationFolder = m_ParentFolder + "/EN-US";
                break;
            case SystemLanguage.German:
                m_LocalizationFolder = m_ParentFolder + "/DE";
                break;
            case SystemLanguage.French:
                m_LocalizationFolder = m_ParentFolder + "/FR";
                break;
            case SystemLanguage.Italian:
                m_LocalizationFolder = m_ParentFolder + "/IT";
                break;
            case SystemLanguage.Spanish:
                m_LocalizationFolder = m_ParentFolder + "/ES";
                break;
            case SystemLanguage.Portuguese:
                m_LocalizationFolder = m_ParentFolder + "/PT-BR";
                break;
            case SystemLanguage.Russian:
                m_LocalizationFolder = m_ParentFolder + "/RU";
                break;
            case SystemLanguage.Japanese:
                m_LocalizationFolder = m_ParentFolder + "/JA";
                break;
            case SystemLanguage.Chinese:
                m_LocalizationFolder = m_ParentFolder + "/ZH-HANS";
                break;
            case SystemLanguage.Polish:
                m_LocalizationFolder = m_ParentFolder + "/PL";
                break;
            case SystemLanguage.Korean:
                m_LocalizationFolder = m_ParentFolder + "/KO";
                break;
            default:
                m_LocalizationFolder = m_DefaultFolder;
                break;
        }

        // Source path and language are updated together, so the next spreadsheet read uses the new
        // folder.
        m_Source = m_LocalizationFolder + "/lang";
        m_CurrentLanguage = devicePhoneLocale;
    
        SetupFontVariables();
    }


    void SetupFontVariables()
    {
        // Looks for localTMProFont under the chosen folder. If it is absent, the default folder's
        // font stands in, so LocalTMProFont is null only when both are missing.
        m_LocalTMProFont = Resources.Load<TextMeshProFont>(m_LocalizationFolder + "/localTMProFont");
        m_DefaultTMProFont = Resources.Load<TextMeshProFont>(m_DefaultFolder + "/localTMProFont");

        if (m_LocalTMProFont == null)
        {
            m_LocalTMProFont = m_DefaultTMProFont;
        }
    }

    #endregion Methods

    /// <summary>
    /// One credits line built by GetCredits from a table row.
    /// </summary>
    public class CreditsText
    {
        public string Text;
        public bool Header;
        public bool SpaceBefore;
        public bool HasPolishOrEnglishChars;
        public int Page;
    }
}
