using UnityEngine;
using Zalvazo;


// I am a fake mouse no really. I follow a real mouse around. I have NO CrawlComponent and I won't swarm.
public class ObstacleCreatureFake : Obstacle {

    private bool m_FakeDead = false;
    protected bool m_IsLockedToField;

    protected override void Awake() {
        base.Awake();
        m_FakeDead = false;
        m_IsLockedToField = true;
    }

    /// <summary>
    /// Setting this also enables or disables the collider, so only a "dead" fake can be hit or
    /// followed.
    /// </summary>
    public bool FakeDead {
        get {
            return m_FakeDead;
        }
        set {
            if (m_Collider2D != null) {
                m_Collider2D.enabled = value;
            }
            m_FakeDead = value;
        }
    }

    /// <summary>
    /// Keeps the chain marker on top of the fake as it moves.
    /// </summary>
    public void updatePosition() {

        if (m_ChainTick != null) {
            m_ChainTick.transform.position = this.transform.position;
        }
    }

    /// <summary>
    /// Guarded so the object is removed from its field at most once.
    /// </summary>
    public void clearFieldLock() {
        if (m_IsLockedToField) {
            m_IsLockedToField = false;
            ParentField.RemoveObject(this);
        }
    }

    public override bool isDead() {
        return m_FakeDead;
    }
} 
