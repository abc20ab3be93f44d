/*
 * Pier that is built and then upgraded level by level, capped by the current level's PierLev.
 * Start hides both icons, takes the built state from whether the frame is above zero, and calls
 * setLevel with init set. setLevel picks which icon shows, switches to the next level's subtype
 * while the pier is actionable, and spawns one boat per level. The built flag is saved and loaded,
 * and isRunThrough reports it.
 */
using System;
using UnityEngine;
using Zalvazo;

public class Pier: LevelingObstacle {

    public Boat[] m_BoatBase;

	public GameObject m_BuildIcon;
	public GameObject m_UpgradeIcon;

    private bool m_bPierBuilt = false;

    protected override void Awake(){

		GameWorld.Instance.PiersPresent = true;

    	base.Awake();
    }

	protected override void Start(){
		m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.PierLev; // Set our max level here.
		base.Start (); // Frame Assist is now up-to date.

 		Utils.SetVisible(m_UpgradeIcon, false);
		Utils.SetVisible(m_BuildIcon, false);

		m_maxLevel = Singleton<LevelManager>.Instance.CurrentLevel.PierLev; // Set our max level here.
        
        // Frame 0 is the unbuilt pier, and any higher frame means a built one.
        m_bPierBuilt = m_FrameAssist.Frame > 0; // Frame > 0? Pier already built!
        setLevel(m_FrameAssist.Frame, true); // Inits our pier.
    }

    public override void Save(StateContext ctx) {
        base.Save(ctx);
        ctx["pierBuilt"] = m_bPierBuilt;
    }

    public override void Load(StateContext ctx) {
        base.Load(ctx);
        // Initial state is stored, then override with saved state.
        if (Convert.ToBoolean(ctx["pierBuilt"])) {
            m_bPierBuilt = true;
        }
    }

    protected override void OnActionFinish() {
        if (!m_bPierBuilt) {
            m_bPierBuilt = true;
        }
        base.OnActionFinish();
    }

    protected override void setLevel(int level, bool init) {
        base.setLevel(level, init);
		if (level == 1) {
			Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealPier", TrophyKind.LEVEL1);
		}
        if(m_level > 0) {            
			Utils.SetVisible(m_BuildIcon, false); // Build Icon!

            if(isDead()){
                // The subtype ID is the original ID followed by the next level, so level 2
                // switches to the original ID plus "3".
                switchSubType(m_originalBalanceID + (level + 1).ToString(), false, false);
				Utils.SetVisible(m_UpgradeIcon, true);
            }
			else{
				Utils.SetVisible(m_UpgradeIcon, false);
			}
        }
		else {
			Utils.SetVisible(m_BuildIcon, true);
        }
        // During init the boats are spawned with dontMakeReachable set.
        spawnBoats(init);
    }

    private void spawnBoats(bool dontMakeReachable = false) {
        // Spawns boats 0 to m_level - 1 that are not yet spawned, so m_BoatBase needs at least
        // m_level entries.
        for (int i = 0; i < m_level; ++i) {
            if (!m_BoatBase[i].isSpawned()) {
                m_BoatBase[i].spawnBoat(dontMakeReachable);
            }
        }
    }

    public override bool isRunThrough() {
        return m_bPierBuilt;
    }
}
