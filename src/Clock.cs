/*
 * Runs a level countdown display that moves from Gold to Silver to Bronze as time runs out.
 * Initialize stores the level length and the Gold cutoff, then a zero-delay Invoke of
 * InitializeInternal passes the full time through the TimeLeft setter. Every later write to
 * TimeLeft updates the label and the current tier's progress bar, plays warning sounds and
 * switches tiers. Awake must have found the children named gold, silver and tag before Initialize
 * runs.
 */
using UnityEngine;

public class Clock : MonoBehaviour {
    public enum ELevelTimeState {
        Bronze = 0,
        Silver,
        Gold
    }

    public Vector2 m_ProgressPosition;

    /// <summary>
    /// Only moves downward, and only inside the TimeLeft setter; Initialize puts it back to Gold.
    /// </summary>
    ELevelTimeState m_LevelTimeState = ELevelTimeState.Gold;

    GuiBehavior m_Beh;
    GuiProgressbar m_GoldProgress, m_SilverProgress;
    SpriteRenderer m_Tag;
    float m_TimeLeft;
    float m_LevelTime;
    /// <summary>
    /// Holds the seconds left at which Gold ends (level time minus the expert time passed to
    /// Initialize), not the expert time itself.
    /// </summary>
    float m_ExpertTime;
    const float WARNING_DELAY = 30f;
    /// <summary>
    /// Limits each tier's warning sound to one play per entry into its warning window; it is
    /// cleared on a tier change and when time climbs back above the window.
    /// </summary>
    bool m_bWarningPlayed;

    #region Accessors
    public ELevelTimeState LevelTimeState {
        get {
            return m_LevelTimeState;
        }
    }

    public float TimeLeft {
        set {
            m_TimeLeft = value;
            // Once in Bronze, the setter only stores the value; the label and bars stay as they
            // are.
            if (m_LevelTimeState != ELevelTimeState.Bronze) {
                m_Beh.TMProLabel.text = Utils.TimeToString(value > 0f ? value : 0f);
                if (m_LevelTimeState == ELevelTimeState.Gold) {
                    m_GoldProgress.Value = m_TimeLeft / m_LevelTime;
                    // With level time 300 and expert time 120, the Gold cutoff is 180: the warning
                    // plays at 210 or less and Silver begins at 180 or less.
                    if (m_TimeLeft <= m_ExpertTime) {
                        Singleton<AudioManager>.Instance.PlayFX("g_timeup_gold", 1f);
                        m_LevelTimeState = ELevelTimeState.Silver;
                        m_bWarningPlayed = false;
                        m_Beh.TMProLabel.color = new Color32(255, 255, 255, 255);

                        m_Tag.renderer.enabled = false;
                        m_GoldProgress.renderer.enabled = false;
                    } else if (m_TimeLeft <= m_ExpertTime + WARNING_DELAY) {
                        if (!m_bWarningPlayed) {
                            m_bWarningPlayed = true;
                            Singleton<AudioManager>.Instance.PlayFX("g_time_short_gold", 1f);
                        }
                    } else if (m_bWarningPlayed){
                        m_bWarningPlayed = false;
                    }
                } else if (m_LevelTimeState == ELevelTimeState.Silver) {
                    m_SilverProgress.Value = m_TimeLeft / m_LevelTime;
                    if (m_TimeLeft <= 0f) {
                        Singleton<AudioManager>.Instance.PlayFX("g_timeup_silver", 1f);
                        m_LevelTimeState = ELevelTimeState.Bronze;
                        m_bWarningPlayed = false;
                        m_Beh.TMProLabel.color = new Color32(255, 0, 0, 255);

                        m_SilverProgress.renderer.enabled = false;
                    } else if (m_TimeLeft <= WARNING_DELAY) {
                        // CeilToInt(t*2) changes parity every half second, so the label alternates
                        // between two colours, e.g. 20.3 gives 41 (odd), 19.9 gives 40 (even).
                        if (Mathf.CeilToInt(m_TimeLeft * 2f) % 2 == 0) {
                            m_Beh.TMProLabel.color = new Color(255, 0, 0, 255);
                        } else {
                            m_Beh.TMProLabel.color = new Color(255, 255, 255, 255);
                        }

                        if (!m_bWarningPlayed) {
                            m_bWarningPlayed = true;                            
                            Singleton<AudioManager>.Instance.PlayFX("g_time_short_silver", 1f);
                        }
                    } else if(m_bWarningPlayed) {
                        m_Beh.TMProLabel.color = new Color(255, 255, 255, 255);
                        m_bWarningPlayed = false;
                    }
                }
            }
        }
    }
    #endregion

    void Awake() {
        m_Beh = GetComponent<GuiBehavior>();
        foreach (Transform t in transform) {
            switch (t.name) {
                case "gold":
                    m_GoldProgress = t.GetComponent<GuiProgressbar>();
                    break;
                case "silver":
                    m_SilverProgress = t.GetComponent<GuiProgressbar>();
                    break;
                case "tag":
                    m_Tag = t.GetComponent<SpriteRenderer>();
                    break;
            }
        }
    }

    public void Initialize(float time, float expertTime) {
        m_LevelTime = time;
        // Converts expert time into seconds left at the cutoff, e.g. 300 and 120 give 180.
        m_ExpertTime = time - expertTime;

        if (GameWorld.Instance.CoinFrenzy) {
            m_Tag.renderer.enabled = false;
        } else {
            m_Tag.renderer.enabled = true;
        }
        m_GoldProgress.renderer.enabled = true;
        // The silver bar starts at the cutoff fraction, 180/300 = 0.6 in the example above.
        m_SilverProgress.Value = m_ExpertTime / m_LevelTime;
        m_Beh.TMProLabel.color = new Color32(255, 255, 102, 255); //Darker yellow

        m_Beh.Clickable = false;

        m_LevelTimeState = ELevelTimeState.Gold;
        m_bWarningPlayed = false;
        // The zero-delay Invoke defers InitializeInternal to Unity's invoke processing, after this
        // call returns.
        Invoke("InitializeInternal", 0f);
    }

    void InitializeInternal() {
        // Going through the setter fills the label and sets the gold bar to 1.
        TimeLeft = m_LevelTime;
        // Moves the tag to the right edge of the silver bar's rendered bounds, keeping its own y
        // and z.
        m_Tag.transform.position = new Vector3(m_SilverProgress.transform.position.x + m_SilverProgress.renderer.bounds.extents.x, m_Tag.transform.position.y, m_Tag.transform.position.z);
    }
}
