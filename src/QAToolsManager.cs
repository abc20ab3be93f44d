/*
 * A singleton QA overlay. Awake fills the selections from the current screen and device and notes
 * whether the QA test scene is loaded. Update toggles the debug GUI with the back-quote key. OnGUI
 * draws a "Test Localization" button on the main menu and, while the debug GUI is shown, a
 * language combo box with an apply button; both appear only for a gold save profile. Applying a
 * language reloads LangManager and the current level.
 */
using UnityEngine;

public class QAToolsManager : Singleton<QAToolsManager>
{
    private SystemLanguage m_SelectedLanguage;
    private Vector2 m_SelectedResolution;
    private bool m_UseMobileHUD;
    private bool m_IsFullScreen;

    private KeyCode m_KeyTrigger = KeyCode.BackQuote;

    private string[] levelNames;
    private bool m_IsQATestScene;
    private bool m_DebugGUIVisible;
    private string m_InputResX;
    private string m_InputResY;

    public bool IsQATestScene
    {
        get { return m_IsQATestScene; }
        set { m_IsQATestScene = value; }
    }

    public SystemLanguage SelectedLanguage
    {
        get { return m_SelectedLanguage; }
        set { m_SelectedLanguage = value; }
    }

    public Vector2 SelectedResolution
    {
        get { return m_SelectedResolution; }
        set { m_SelectedResolution = value; }
    }

    public bool UseMobileHUD
    {
        get { return m_UseMobileHUD; }
        set { m_UseMobileHUD = value; }
    }

    public bool DebugGUIVisible
    {
        get { return m_DebugGUIVisible; }
        set { m_DebugGUIVisible = value; }
    }

    private void Setup()
    {
        SelectedLanguage = SystemLanguage.English;
        SelectedResolution = new Vector2(Screen.width, Screen.height);
        m_IsFullScreen = Screen.fullScreen;
        // True when MobileUtils does not rate the device a tablet, which may run the Android size
        // check at this point.
        UseMobileHUD = MobileUtils.UseMobileGoals;
        m_InputResX = SelectedResolution.x.ToString();
        m_InputResY = SelectedResolution.y.ToString();
    }

    public override void Awake()
    {
        base.Awake();

        Setup();

        // The scene is matched by exact name, so a renamed scene leaves the flag false.
        if (Application.loadedLevelName == "QATestScene")
        {
            m_IsQATestScene = true;
        }
        else
        {
            m_IsQATestScene = false;
        }

        m_DebugGUIVisible = false;
    }

    private void SetResolution(Vector2 resolution, bool IsFullscreen = false)
    {
    }
    private void SetLanguage(SystemLanguage lang)
    {
        SelectedLanguage = lang;
        // Language data is reloaded before the current level is loaded again.
        LangManager.Instance.Reload();
        LoadingMenu.LoadLevel(Application.loadedLevelName, string.Empty);
    }

    private void Update()
    {
        if (Input.GetKeyDown(m_KeyTrigger))
        {
            m_DebugGUIVisible = m_DebugGUIVisible == true ? false : true;
        }
        // The same key press that toggles the debug GUI also captures Screenshot.png.
        if (Input.GetKeyDown(m_KeyTrigger))
        {
            Application.CaptureScreenshot("Screenshot.png");
        }
    }

    ComboBox comboBoxControl = new ComboBox();
    GUIContent[] comboBoxList;
    GUIStyle listStyle = new GUIStyle();
    private void Start()
    {
        // Entries follow the order of the cases in GetSystemLanguage; adding or moving one here
        // needs the same change there.
        comboBoxList = new GUIContent[11]
        {
            new GUIContent("DE"),
            new GUIContent("EN"),
            new GUIContent("ES"),
            new GUIContent("FR"),
            new GUIContent("IT"),
            new GUIContent("JA"),
            new GUIContent("PL"),
            new GUIContent("PT"),
            new GUIContent("RU"),
            new GUIContent("ZH"),
            new GUIContent("KO")
        };

        listStyle.normal.textColor = Color.white;
        listStyle.onHover.background =
        listStyle.hover.background = new Texture2D(2, 2);
        listStyle.padding.left =
        listStyle.padding.right =
        listStyle.padding.top =
        listStyle.padding.bottom = 10;
    }

    private string hudButtonLabel = "Mobile HUD: OFF";
    private void OnGUI()
    {
        // Scales the layout by pixels per world unit of the main orthographic camera; for example,
        // a 768-pixel-high screen with orthographic size 384 gives 1, so buttons are 200 by 80
        // pixels. Camera.main must exist.
        float guiMultiplier = (Screen.height * 0.5f) / Camera.main.orthographicSize;

        float btn_width = 200f * guiMultiplier;
        // The button ends at the horizontal center, and the combo box is drawn just to its right.
        float btn_x = Screen.width / 2 - btn_width;
        float btn_height = 80f * guiMultiplier;
        float lastYPos = 70 * guiMultiplier;
        float lineAdd = 5.0f * guiMultiplier;

        string langLabel = "Lang: " + SelectedLanguage;
        string resolutionLabel = "Change Resolution";

        GUIStyle theStyle = new GUIStyle(GUI.skin.button);
        theStyle.fontSize = (int)(17f * guiMultiplier);

        if (SaveManager.Instance.IsGoldProfile && (Application.loadedLevelName == "mainMenu") && GUI.Button(new Rect(btn_x, lastYPos, btn_width, btn_height), "Test Localization", theStyle))
        {
            m_IsQATestScene = true;
            LoadingMenu.LoadLevel("QATestScene", string.Empty);
        }

        // Everything below needs both the debug GUI toggled on and a gold profile.
        if (!(m_DebugGUIVisible && SaveManager.Instance.IsGoldProfile))
        {
            return;
        }

        lastYPos += btn_height + lineAdd;

        int selectedItemIndex = comboBoxControl.GetSelectedItemIndex();

        float comboMouseOffset = 0f;

        // Set equal to lastYPos, so both the combo box and the language button are drawn at y = 0.
        comboMouseOffset = lastYPos;
        selectedItemIndex = comboBoxControl.List(new Rect(btn_x + btn_width, lastYPos - comboMouseOffset, btn_width, btn_height / 2f), comboBoxList[selectedItemIndex].text, comboBoxList, listStyle);

        if (GUI.Button(new Rect(btn_x, lastYPos - comboMouseOffset, btn_width, btn_height), langLabel, theStyle))
        {
            // The language is applied only when the button is pressed, not when the combo box
            // selection changes.
            SetLanguage(GetSystemLanguage(selectedItemIndex));
        }
        lastYPos += btn_height + lineAdd;
    }

    private SystemLanguage GetSystemLanguage(int listChoice)
    {
        SystemLanguage theSystemLanguage;

        // Index matches the comboBoxList order; any other value falls back to English.
        switch (listChoice)
        {
            case 0:
                theSystemLanguage = SystemLanguage.German;
                break;
            case 1:
                theSystemLanguage = SystemLanguage.English;
                break;
            case 2:
                theSystemLanguage = SystemLanguage.Spanish;
                break;
            case 3:
                theSystemLanguage = SystemLanguage.French;
                break;
            case 4:
                theSystemLanguage = SystemLanguage.Italian;
                break;
            case 5:
                theSystemLanguage = SystemLanguage.Japanese;
                break;
            case 6:
                theSystemLanguage = SystemLanguage.Polish;
                break;
            case 7:
                theSystemLanguage = SystemLanguage.Portuguese;
                break;
            case 8:
                theSystemLanguage = SystemLanguage.Russian;
                break;
            case 9:
                theSystemLanguage = SystemLanguage.Chinese;
                break;
            case 10:
                theSystemLanguage = SystemLanguage.Korean;
                break;
            default:
                theSystemLanguage = SystemLanguage.English;
                break;
        }

        return theSystemLanguage;
    }
}
