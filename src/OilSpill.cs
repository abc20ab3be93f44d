/*
 * Oil spill obstacle that counts as dead, meaning still actionable, until one action finishes on
 * it. Finishing the action marks it cleaned and turns off emission on each particle system found
 * among its direct children in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

public class OilSpill : Obstacle {

    List<ParticleSystem> m_OilParticles;

    bool m_IsCleaned;

    protected override void Awake() {
        base.Awake();
        m_OilParticles = new List<ParticleSystem>();
        foreach (Transform child in transform) {
            ParticleSystem child_particles = child.GetComponent<ParticleSystem>();
            if (child_particles != null) {
                m_OilParticles.Add(child_particles);
            }
        }
        m_IsCleaned = false;
        // Only the particle children show the spill, because the object's own renderer is hidden.
        renderer.enabled = false;
    }

	protected override void Start () {
		base.Start ();
	}

    protected override void OnActionFinish() {
        // The flag is set before the base call, so isDead returns false from this point on.
        m_IsCleaned = true;
        base.OnActionFinish();
        foreach (var t in m_OilParticles) {
            t.enableEmission = false;
        }
    }

    public override bool isDead() {
        return !m_IsCleaned;
    }
}
