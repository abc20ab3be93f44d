/*
 * Pump that shows its build icon while dead and hides it once the build action finishes. After it
 * is built, an arriving creature is treated as a Waterguy and restarted on the pump's
 * WaterSpawner, bypassing base arrival handling. Reserved is cleared when that spawner reports its
 * end through the delegate registered in Start.
 */
using UnityEngine;

public class Pump : Obstacle {
	public GameObject m_BuildIcon;
	
    bool m_bIsReserved;
    public bool Reserved {
        get { return m_bIsReserved; }
        set { m_bIsReserved = value; }
    }

    WaterSpawner m_WaterSpawner;

    protected override void Start() {
        base.Start();
		
		Utils.SetVisible(m_BuildIcon, isDead()); // Show build icon if dead(!).
		
        m_WaterSpawner = GetComponent<WaterSpawner>();
        // The delegate registered here is the only path in this class that clears Reserved after
        // spawning.
        m_WaterSpawner.RegisterOnWaterSpawnEndDelegate(OnWaterSpawnEnd);

        Reserved = false;
    }

	public override void OnCreatureArrived(CreatureBase creature) {
        if (!isDead()) {
            Waterguy waterguy = creature as Waterguy;
            waterguy.restartSpawn(m_WaterSpawner);
        }
        else {
		    base.OnCreatureArrived (creature);
        }
	}

    protected override void OnActionFinish() {
        base.OnActionFinish();
        Utils.SetVisible(m_BuildIcon, false);
    }

    void OnWaterSpawnEnd() {
        Reserved = false;
    }
}
