/*
 * Tracks how many wedding-readiness upgrades are bought and draws that count as a progress bar.
 * Awake counts balance entries flagged UpgradeWeddingReadiness as the maximum, and those present
 * in the profile as the current count. Start measures the bar and lays it out. AddNewUpgrade
 * raises the count and, when it reaches the maximum, unlocks the wedding trophy, reports the
 * achievement and notifies villaGui.
 */
using UnityEngine;
using TMPro;
using SparkLinq;

public class WeddingReadiness : MonoBehaviour
{
    GameObject m_ReadinessProgressBar;

    [SerializeField]
    int m_WeddingReadiness;
    [SerializeField]
    int m_MaxWeddingReadiness;
    [SerializeField]
    float m_ReadinessProgressBarExtentX;
    Vector3 m_ProgressBarPos;

    public bool isWedding
    {
        get
        {
            if (m_WeddingReadiness == m_MaxWeddingReadiness)
            {
                return true;
            }
            return false;
        }
    }

	void Awake ()
	{
		foreach (Transform child in transform)
		{
			switch (child.name)
			{
			case "progressBar":
				m_ReadinessProgressBar = child.gameObject;
				break;
			case "label":
				break;
			}
		}

        var upgList = Singleton<BalanceManager>.Instance.Villa;
        var profile = Singleton<SaveManager>.Instance.ProfileData;
        m_WeddingReadiness = 0;
        m_MaxWeddingReadiness = 0;
        foreach (var kv in upgList)
        {
            if (kv.Value.UpgradeWeddingReadiness)
            {
                ++m_MaxWeddingReadiness;
                if (profile.HasUpgrade(kv.Key))
                {
                    ++m_WeddingReadiness;
                }
            }
        }
        
    }

    void Start()
    {
        // The unscaled half-width and start position are captured before any scaling, because
        // SetupProgressBar computes every layout from these stored values.
        m_ReadinessProgressBarExtentX = m_ReadinessProgressBar.renderer.bounds.extents.x;
        m_ProgressBarPos = m_ReadinessProgressBar.transform.position;
        SetupText();
        SetupProgressBar();
    }

    void SetupProgressBar()
    {
		// The bar is scaled by the completed fraction and shifted so its left edge stays put. With
		// an extent of 2 and a fraction of 0.5, the scale is 0.5 and the centre moves to start
		// minus 1, so the bar spans from start minus 2 to start.
		float percentCompleted = (float)m_WeddingReadiness/(float)m_MaxWeddingReadiness;
        m_ReadinessProgressBar.transform.localScale = new Vector3(percentCompleted, 1, 1);
        float progress = m_ReadinessProgressBarExtentX*percentCompleted;
        m_ReadinessProgressBar.transform.position = new Vector3(-m_ReadinessProgressBarExtentX + progress + m_ProgressBarPos.x, m_ProgressBarPos.y, 0); 
    }

    public void AddNewUpgrade()
    {
        m_WeddingReadiness++;
        // Equality is checked, so the trophy and achievement fire only on the exact step that
        // reaches the maximum.
        if (m_MaxWeddingReadiness == m_WeddingReadiness)
        {
            var profile = Singleton<SaveManager>.Instance.ProfileData;
            profile.UnlockTrophy("trophyRealWedding", TrophyKind.LEVEL3);
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealWedding", 100, true);
        }
        SetupProgressBar();
        SetupText();

        // villaGui is looked up by name and skipped if absent, so this scene can run without it.
        if (m_WeddingReadiness == m_MaxWeddingReadiness)
        {
            var villaGui = GameObject.Find("villaGui");
            if (villaGui != null)
            {
                var villaGuiScript = villaGui.GetComponent<VillaGui>();
                villaGuiScript.TriggerMaxWedding();
            }
        }
    }

    void SetupText()
    {
    }
}
