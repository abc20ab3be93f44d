/*
 * Represents one upgradeable villa spot whose children are numbered sub-upgrades. Awake loads
 * balance data, fills m_Upgrades by the last digit of each child name and sets UpgradeLevel from
 * the first owned child found in the saved profile; RefreshData recomputes that level later.
 * Setting UpgradeLevel also picks the current sub-upgrade. showUpgrade, fadeInUpgrade and
 * fadeOutUpgrade turn on the renderer of at most one sub-upgrade, and the parent's renderer unless
 * that sub-upgrade hides it.
 */
using UnityEngine;
using SparkLinq;

public class VillaUpgradeElement : MonoBehaviour
{
    const float FADE_TIME = 0.2f;
    BalanceManager.VillaData m_VillaData;
	VillaSubupgradeElement m_CurrentUpgrade;
	VillaSubupgradeElement[] m_Upgrades;
    int m_UpgradeLevel = 0;
    public string FixWindowName { get; set; }
    
    /// <summary>
    /// Level 0 means nothing is bought; level n selects m_Upgrades[n-1], so a value must lie
    /// between 0 and the child count.
    /// </summary>
    public int UpgradeLevel
    {
        get { return m_UpgradeLevel; }
        set
        {
            m_UpgradeLevel = value;
            if (value > 0)
                m_CurrentUpgrade = m_Upgrades[value - 1];
            else
                m_CurrentUpgrade = null;
        }
    }

	public VillaSubupgradeElement Upgrade
	{
		get { return m_CurrentUpgrade; }
	}

	string m_ControlledBy;

    public string ControlledBy
    {
        get { return m_ControlledBy; }
        set { m_ControlledBy = value; }
    }

    /// <summary>
    /// Counts as controlled only when ControlledBy is neither null nor empty.
    /// </summary>
    public bool IsControlled
    {
        get { return m_ControlledBy != null && m_ControlledBy != string.Empty; }
    }

	public bool IsBought
	{
		get { return UpgradeLevel > 0; }
	}

    /// <summary>
    /// A spot with more than one sub-upgrade child offers a choice, which makes it changeable once
    /// bought.
    /// </summary>
    public bool HasChoice
    {
        get
        {
            return m_Upgrades.Length > 1;
        }
    }

	public bool IsChangeable
	{
		get { return HasChoice && IsBought; }
	}

	public VillaSubupgradeElement[] Upgrades
	{
		get { return m_Upgrades; }
	}

    public BalanceManager.VillaData Data { get { return m_VillaData;} }

    public bool HideLayer
    {
        get;
        private set;
    }

    static VillaUpgradeElement[] s_Elements;

	void Awake()
	{
		var profile = Singleton<SaveManager>.Instance.ProfileData;
	    m_VillaData = Singleton<BalanceManager>.Instance.GetVillaData(gameObject);
        m_Upgrades = new VillaSubupgradeElement[transform.childCount];
		foreach (Transform child in transform)
		{
			// The name's final character gives both the array slot and the level, so "…3" fills
			// index 2. Once an owned child sets m_CurrentUpgrade, later owned children are
			// ignored, so the first one in transform order wins.
			var upLevel = Utils.ToInt(child.name.Substring(child.name.Length - 1), 0);
            m_Upgrades[upLevel - 1] = child.GetComponent<VillaSubupgradeElement>();
            if (profile == null) {
				UpgradeLevel = 0;
            } else if (null == m_CurrentUpgrade && profile.HasUpgrade(child.name))
			{
                UpgradeLevel = upLevel;
			}
		}
        if (m_VillaData != null)
            HideLayer = !string.IsNullOrEmpty(m_VillaData.UpgradeHideLayers);
        showUpgrade();
	}

	public void showUpgrade()
	{
		if (m_CurrentUpgrade != null) {
			foreach (var upgrade in m_Upgrades) {
				upgrade.renderer.enabled = (upgrade == m_CurrentUpgrade);
			}
            // When the sub-upgrade does not hide its parent, the parent's renderer is left as it
            // was.
            if (m_CurrentUpgrade.HideParent)
            {
                renderer.enabled = false;
            }
		} else {
			foreach (var upgrade in m_Upgrades) {
				upgrade.renderer.enabled = false;
			}
			renderer.enabled = true;
		}
	}

    /// <summary>
    /// A positive level previews that sub-upgrade without changing UpgradeLevel; 0 shows the
    /// current one, or only the parent when nothing is bought.
    /// </summary>
    public void fadeInUpgrade(int level = 0)
    {
		foreach (var upgrade in m_Upgrades)
		{
			upgrade.renderer.enabled = false;
		}

        VillaSubupgradeElement upgradeToShow = null;
		if (level > 0)
		{
			upgradeToShow = m_Upgrades[level - 1];
		}
		else 
		{
			upgradeToShow = m_CurrentUpgrade;
		}
        if (upgradeToShow != null)
        {
            upgradeToShow.renderer.enabled = true;
            renderer.enabled = !upgradeToShow.HideParent;
        }
        else
        {
            renderer.enabled = true;
        }
    }

    /// <summary>
    /// Restores the display of the saved level without any tween.
    /// </summary>
    public void fadeOutUpgrade()
    {
		foreach (var upgrade in m_Upgrades)
		{
			upgrade.renderer.enabled = false;
		}
		if (m_CurrentUpgrade) {
			m_CurrentUpgrade.renderer.enabled = true;
			renderer.enabled = !m_CurrentUpgrade.HideParent;
		} else {
			renderer.enabled = true;
		}
    }

    /// <summary>
    /// Levels are scanned in array order and the loop breaks on the first owned one, so when
    /// several are owned the lowest level is used; with none owned the level stays 0.
    /// </summary>
    public void RefreshData ()
    {
        var data = Singleton<SaveManager>.Instance.ProfileData;
        UpgradeLevel = 0;
        foreach (var element in m_Upgrades)
        {
            if (data.HasUpgrade(element.name))
            {
                var childName = element.name;
                UpgradeLevel = Utils.ToInt(childName.Substring(childName.Length - 1), 0);
                break;
            }
        }
    }

    /// <summary>
    /// Searches the whole scene on every read, so the result reflects the elements active at that
    /// moment.
    /// </summary>
    public static VillaUpgradeElement[] AllUpgrades
    {
        get
        {
            return FindObjectsOfType<VillaUpgradeElement>();
        }
    }
}
