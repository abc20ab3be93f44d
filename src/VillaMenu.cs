/*
 * Drives the villa upgrade scene from saved profile data. The static checks decide whether the
 * villa should open for its first visit and whether any upgrade in the scene is affordable.
 * RefreshUpgradeScreen re-reads each upgrade element's level from the profile, then switches scene
 * effects to match: fountain water, the waterfall and their sounds, chimney smoke, and wedding
 * decorations versus workers. IsGotoVilla also writes to the profile and saves it.
 */
using UnityEngine;

public class VillaMenu : MonoBehaviour
{
	void Start()
	{
		Singleton<LangManager>.Instance.SetLocalizedTMProFonts();
	}

	/// <summary>
	/// Returns true at most once per profile. When villa money first covers the cost of
	/// villaUpHouseBase (800 if balance data has no entry), VillaFirstTime is set and saved, so
	/// later calls stop at the first check. With a cost of 800, money of 799 gives false and 800
	/// gives true.
	/// </summary>
	public static bool IsGotoVilla()
	{
		var profile = Singleton<SaveManager>.Instance.ProfileData;
		if (profile.VillaFirstTime)
			return false;
		var firstUp = Singleton<BalanceManager>.Instance.GetVillaById("villaUpHouseBase");
		int firstUpCost = (firstUp == null) ? 800 : firstUp.UpgradeCost;
		if (firstUpCost <= profile.VillaMoneyAmount)
		{
			profile.VillaFirstTime = true;
			Singleton<SaveManager>.Instance.SaveProfile();
			return true;
		}
		return false;
	}

    /// <summary>
    /// Elements with no balance data are skipped, and a cost of zero never counts as affordable, so
    /// an empty scene or one with only free entries yields false.
    /// </summary>
    public static bool HasEnoughMoneyForUpgrades()
    {
        SaveData profile = Singleton<SaveManager>.Instance.ProfileData;
        foreach (var upgrade in VillaUpgradeElement.AllUpgrades)
        {
            var data = Singleton<BalanceManager>.Instance.GetVillaData(upgrade.gameObject);
            if (data == null)
                continue;
            if (data.UpgradeCost <= profile.VillaMoneyAmount && data.UpgradeCost != 0)
                return true;
        }
        return false;
    }

	public void RefreshUpgradeScreen()
	{
		foreach (Transform child in transform) 
		{
			var element = child.GetComponentInChildren<VillaUpgradeElement>();
			// RefreshData resets UpgradeLevel from the profile, so the level checks below use the
			// saved state.
			element.RefreshData();
			if (element.UpgradeLevel > 0) 
			{
				element.fadeInUpgrade(0);
				if (child.name == "villaUpRockeryA") {
				    // Fountain water shows only at level 2 of this rockery; any other bought level
				    // turns the water and its sound off.
				    if (element.UpgradeLevel == 2)
				    {
				        VillaGui.PlayWaterSFX("villaFountainWaterA");
				        GameObject.Find ("villaFountainWaterA").renderer.enabled = true;
				    }
				    else
				    {
				        VillaGui.StopWaterSFx("villaFountainWaterA");
				        GameObject.Find ("villaFountainWaterA").renderer.enabled = false;
				    }
			}
			if (child.name == "villaUpChimney") 
			{
				GameObject fumarole = GameObject.Find ("villaFumarole");
				fumarole.particleSystem.Play ();
			}
			if (child.name == "villaUpRockeryB") {
                if (element.UpgradeLevel == 2)
                {
                    VillaGui.PlayWaterSFX("villaFountainWaterB");
                    GameObject.Find("villaFountainWaterB").renderer.enabled = true;
                }
                else
                {
                    VillaGui.StopWaterSFx("villaFountainWaterB");
                    GameObject.Find("villaFountainWaterB").renderer.enabled = false;
                }
			}
				if (child.name == "villaUpPond") {
					// Unlike the rockeries, the waterfall is tied to level 1 of the pond.
					if (element.UpgradeLevel == 1) {
						GameObject.Find ("villaWaterfall").renderer.enabled = true;
						VillaGui.PlayWaterSFX("villaWaterfall");
					}
					else
					{
						VillaGui.StopWaterSFx("villaWaterfall");
						GameObject.Find ("villaWaterfall").renderer.enabled = false;
					}
				}
			}
			else
			{
				if (child.name == "villaUpRockeryA") {
					VillaGui.StopWaterSFx("villaFountainWaterA");
					GameObject.Find ("villaFountainWaterA").renderer.enabled = false;
				}
				else if (child.name == "villaUpRockeryB") {
					VillaGui.StopWaterSFx("villaFountainWaterB");
					GameObject.Find ("villaFountainWaterB").renderer.enabled = false;
				}
				else if (child.name == "villaUpPond") {
					GameObject.Find ("villaWaterfall").renderer.enabled = false;
					VillaGui.StopWaterSFx("villaWaterfall");
				}
				else if (child.name == "villaUpChimney") {
					var fire = GameObject.Find ("villaFumarole");
					// Clearing before pausing removes smoke already emitted, so an unbought
					// chimney shows none.
					fire.particleSystem.Clear ();
					fire.particleSystem.Pause ();
				}
				element.fadeOutUpgrade();
			}
		}

        GameObject weddingStuffGO = GameObject.Find("villaWeddingStuff");
        GameObject workersGO = GameObject.Find("villaWorkers");
        // Only LEVEL3 of trophyRealMarried counts as married. When married, direct children of
        // villaWeddingStuff are shown and those of villaWorkers hidden, and the reverse otherwise;
        // children without a renderer are skipped.
        bool isMarried = (Singleton<SaveManager>.Instance.ProfileData.GetTrophyLevel("trophyRealMarried") == TrophyKind.LEVEL3);
        foreach (Transform weddingTransform in weddingStuffGO.transform)
        {
            if (weddingTransform.renderer != null)
            {
                weddingTransform.renderer.enabled = isMarried;
            }
        }
        foreach (Transform workerTransform in workersGO.transform)
        {
            if (workerTransform.renderer != null)
            {
                workerTransform.renderer.enabled = !isMarried;
            }
        }
	}
}
