using UnityEngine;

using Zalvazo;

/// <summary>
/// Stand where one worker boosts a connected leveling stand; the worker stays hidden and is
/// borrowed from the resource pool until let go.
/// </summary>
public class PowerUpStand : Obstacle {
    public LevelingObstacle m_ConnectedStand;
    public int m_PowerUpValue;

    private Worker m_ArrivedWorker = null;
    private ParticleSystem m_PowerPulse;


    protected override void Awake() {
        base.Awake();
        m_PowerPulse = GetComponentInChildren<ParticleSystem>();
        m_PowerPulse.Stop();
        // The boost value is pushed in Awake so the connected stand has it before any Start.
        m_ConnectedStand.BoostValue = m_PowerUpValue;
    }

    protected override void Start() {
        base.Start();
        // Shares the connected stand's field so creatures path to the same place.
        ParentField = m_ConnectedStand.ParentField;
        // At Start of game we're all active!
        Singleton<EventManager>.Instance.Bind(GameEvent.BonusAddOneWorker, this, (param) => { OnBonusAddOneWorker(); });
    }

    public override bool IsDamageable() {
        return false;
    }

    public override void OnCreatureArrived(CreatureBase creature) {
        if (creature.IsPlayerCreature) {
            // Only player creatures count; others are ignored.
            m_CreaturesArrivedTable.Add(creature);
            m_CreaturesArrived++;

            // Send our workers elsewhere!
            if (m_CreaturesArrived == m_CreaturesNeeded) {
                Chained = false;
            }
            else if (m_CreaturesArrived > m_CreaturesNeeded) {
                Debug.LogError("ObjectBase::OnCreatureArrived ERROR: More actors arrived than needed!");
            }

            creature.setIdle();
            creature.ChangeVisibility(false); // Hide cause he's doing some powerudet work!
            // Cast assumes every player creature arriving here is a Worker.
            m_ArrivedWorker = (Worker)creature;
            m_PowerPulse.Play();
            makeAlive();
            ActivateBoost();
            // The worker is removed from resources while it boosts and is given back in
            // OnActionFinish.
            Singleton<ResourceManager>.Instance.SubtractHumanResources(creature);
        }
    }

    protected override void OnActionFinish() {
        // Returns early when no worker is present, e.g. after a click once the hold animation has
        // ended.
        if (m_ArrivedWorker == null) { // we were in the on hold location but there was nothing to do ...
            return; // this happens if we are clicked after in hold animation is done ...
        }
        base.OnActionFinish();
        m_PowerPulse.Stop();

        makeDead();
        Singleton<ResourceManager>.Instance.AddHumanResource(m_ArrivedWorker.CreatureType, m_ArrivedWorker);
        m_ArrivedWorker.ChangeVisibility(true); // Bring back worker!
        m_ArrivedWorker = null; // Clear our worker reference we don't need it anymore!:
        // Clearing custom costs makes the next worker pay the normal price.
        m_CustomObjectCosts = null; // Gotta reset our own resources!
    }

    public override void OnSortedMouseUp() {
        // A click without a built stand only glows and shows a hint.
        if (m_ConnectedStand.GetLevel() == 0) {
            IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.NoStand, false);
            StartCoroutine(startGlowEvent());
        }
        else if (m_ArrivedWorker == null) {
            base.OnSortedMouseUp(); // Display layer if we need resources: (Don't do this in OnSortedMouseUp!);
        }
        else { // Frame 1 >> setFrame(0)
            // A bonus worker cannot be toggled while the bonus is switched off.
            if (m_ArrivedWorker.IsBonusWorker && !BonusMenu.AddOneWorker) {
                return; // I'm the bonus worker and  I'm currently off!
            }
            
            // Frame 0 is boost off, frame 1 is boost on; clicking toggles it, and turning it off
            // also releases the worker if the stand allows.
            if (m_FrameAssist.Frame == 0) { // Activate my worker!
                ActivateBoost();
            }
            else if (m_FrameAssist.Frame == 1) {
                DeactivateBoost();
                if (m_ConnectedStand.CanWorkerLeavePowerUpStand(this)) {
                    OnActionFinish();
                }
            }
        }
    }

    public override void OnSortedMouseEnter() {
        if (m_ArrivedWorker == null) {
            IngameMenu.Instance.Tooltip.Target = this;
        }
        IngameMenu.Instance.Indicator.Target = this;
    }

    public override void OnSortedMouseExit() {
		IngameMenu.Instance.Tooltip.Target = null;
        IngameMenu.Instance.Indicator.Target = null;
    }

    public void ActivateBoost() {
        m_PowerPulse.Play();
        SetFrame(1);

        if (m_ConnectedStand is Stand || m_ConnectedStand is LevelingObstacle) {
            m_ConnectedStand.Boosted = true;
        }
    }

    public void DeactivateBoost() {
        m_PowerPulse.Stop();
        SetFrame(0);

        if (m_ConnectedStand is Stand || m_ConnectedStand is LevelingObstacle) {
            m_ConnectedStand.Boosted = false;
        }
    }

    /// <summary>
    /// Always actionable, so clicks and arrivals are never blocked by the living state.
    /// </summary>
    public override bool isDead() {
        return true;
    }

    public bool isStandBuilt() {
        return m_ConnectedStand.GetLevel() != 0;
    }

    public void LetWorkerGo() {
        if (m_ArrivedWorker != null) {
            OnActionFinish();
        }
    }

    /// <summary>
    /// Empty on purpose; state is kept by the connected objects.
    /// </summary>
    public override void Load(StateContext ctx) {
        // Handled trough our other objects
    }

    public override void Save(StateContext ctx) {
        // Handled trough our other objects
    }

    /// <summary>
    /// Follows the bonus toggle; only a bonus worker reacts.
    /// </summary>
    public void OnBonusAddOneWorker() {
        if (m_ArrivedWorker == null) {
            return;
        }
        if (!m_ArrivedWorker.IsBonusWorker) {
            return;
        }

        if (BonusMenu.AddOneWorker) {
            if (m_FrameAssist.Frame == 0) { // Activate my worker!
                ActivateBoost();
            }
        }
        else if (m_FrameAssist.Frame == 1) {
            DeactivateBoost();
            if (m_ConnectedStand.CanWorkerLeavePowerUpStand(this)) {
                OnActionFinish();
            }
        }
    }
}
