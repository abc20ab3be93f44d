/*
 * Fills a level-info panel's four text labels from localized strings and saved profile progress.
 * Start goes through the direct children named score, title, subtitle and info, keeps the first
 * TextMeshPro found under each, and switches it to the language manager's local font. Every other
 * public method writes to these four labels, so it needs Start to have run and all four children
 * to exist; a missing one leaves its field null. SetLevelInfo either shows one translated message
 * or shows a level's chapter heading, title and saved progress.
 */
using UnityEngine;

public class LevelInfo : MonoBehaviour
{
    public Font m_ScoreMobileFont;
    TMPro.TextMeshPro m_ScoreText;
    TMPro.TextMeshPro m_TitleText;
    TMPro.TextMeshPro m_SubTitleText;
    TMPro.TextMeshPro m_InfoText;

    void Start()
    {
        // Only direct children are matched by name, but GetComponentInChildren also searches each
        // child's descendants.
        foreach (Transform child in gameObject.transform)
        {
            GameObject childObject = child.gameObject;
            switch (childObject.name)
            {
                case "score":
                    m_ScoreText = childObject.GetComponentInChildren<TMPro.TextMeshPro>();
                    LocalizeFont(m_ScoreText);
                    break;
                case "title":
                    m_TitleText = childObject.GetComponentInChildren<TMPro.TextMeshPro>();
                    LocalizeFont(m_TitleText);
                    break;
                case "subtitle":
                    m_SubTitleText = childObject.GetComponentInChildren<TMPro.TextMeshPro>();
                    LocalizeFont(m_SubTitleText);
                    break;
                case "info":
                    m_InfoText = childObject.GetComponentInChildren<TMPro.TextMeshPro>();
                    LocalizeFont(m_InfoText);
                    break;
            }
        }
    }

    public void ClearContent()
    {
        m_ScoreText.text = string.Empty;
        m_TitleText.text = string.Empty;
        m_SubTitleText.text = string.Empty;
        m_InfoText.text = string.Empty;
    }

    public void SetLevelInfo(string text)
    {
        m_ScoreText.text = string.Empty;
        m_TitleText.text = string.Empty;
        m_InfoText.text = string.Empty;
        // The argument is a localization key, not display text; the other three labels are blanked
        // so only this message shows.
        m_SubTitleText.text = Singleton<LangManager>.Instance.GetText(text);

        Vector3 oldPos = m_SubTitleText.transform.position;
        m_SubTitleText.transform.position = new Vector3(oldPos.x, oldPos.y, oldPos.z);
    }

    /// <summary>
    /// The button name maps to keys: "levelBtn3" gives "3_number", "3_title" and the save-data id
    /// "3". The chapter template has [CHAPTER] and [NUMBER] placeholders filled below.
    /// </summary>
    public void SetLevelInfo(string levelCodeName, LevelManager.LevelData levelData)
    {
        LangManager langManager = Singleton<LangManager>.Instance;
        string chapter = langManager.GetText("levelMenuChapterTitle");
        string levelCodeNameWithoutLevelBtn = levelCodeName.Replace("levelBtn", string.Empty);
        string levelNumber = levelCodeName.Replace("levelBtn", string.Empty) + "_number";
        string levelTitle = levelCodeName.Replace("levelBtn", string.Empty) + "_title";

        if (levelData.SpecialValue == "Special")
        {
            chapter = chapter.Replace("[CHAPTER]", langManager.GetText("specialChapter"));
        }
        else
        {
            chapter = chapter.Replace("[CHAPTER]", langManager.GetText("chapter"));
        }
        chapter = chapter.Replace("[NUMBER]", langManager.GetText(levelNumber));

        m_TitleText.text = chapter;
        m_SubTitleText.text = langManager.GetText(levelTitle);
        m_InfoText.text = string.Empty;

        SaveData.ProfileLevelData levelSaveData = Singleton<SaveManager>.Instance.ProfileData.GetLevelData(levelCodeNameWithoutLevelBtn);

        // A completed level shows best time and best score on two lines, each template's
        // placeholder filled from the save.
        if (levelSaveData.LevelCompleted)
        {

            string completeText = langManager.GetText("levelBestTime") + "\n" + langManager.GetText("levelBestScore");
            completeText = completeText.Replace("[TIME]", Utils.TimeToString(levelSaveData.BestCompletionTime));
            completeText = completeText.Replace("[SCORE]", levelSaveData.BestLevelScore.ToString());
            m_ScoreText.text = completeText;
        }
        else
        {
            m_ScoreText.text = langManager.GetText("levelNotCompleted");
        }

        // Runs after the score text is set, so a locked special level hides that score and shows
        // the locked notice instead.
        if (!levelSaveData.LevelUnlocked && levelData.SpecialValue == "Special")
        {
            m_ScoreText.text = string.Empty;
            m_InfoText.text = langManager.GetTextWithNewLines("bonusLevelLocked");
        }
    }

    private void LocalizeFont(TMPro.TextMeshPro txtMsh)
    {
        // Font and shared material come from the same local font asset, so the material matches
        // that font.
        txtMsh.font = Singleton<LangManager>.Instance.LocalTMProFont;
        txtMsh.fontSharedMaterial = Singleton<LangManager>.Instance.LocalTMProFont.material;
    }

    public void SetSubtitleLabelPosition(Vector3 newPos)
    {
        // Sets the position relative to the parent transform.
        m_SubTitleText.transform.localPosition = newPos;
    }
}
