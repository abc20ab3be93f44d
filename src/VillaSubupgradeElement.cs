/*
 * Holds the balance data for one sub-upgrade object, fetched in Awake from its GameObject.
 * HideParent is true only when that data lists hide layers.
 */
using UnityEngine;

public class VillaSubupgradeElement : MonoBehaviour
{
    BalanceManager.VillaData m_VillaData;
    BalanceManager.VillaData VillaData { get { return m_VillaData; } }

    public bool HideParent
    {
        get
        {
            return (m_VillaData == null) ? false : !string.IsNullOrEmpty(m_VillaData.UpgradeHideLayers);
        }
    }

    void Awake()
    {
        m_VillaData = Singleton<BalanceManager>.Instance.GetVillaData(gameObject);
    }

    public BalanceManager.VillaData Data { get { return m_VillaData; } }
}
