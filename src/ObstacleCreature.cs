using System;
using UnityEngine;

/// <summary>
/// Real creature that walks the map while an ObstacleCreatureFake on the same GameObject stands in
/// for it as an obstacle and mirrors its field.
/// </summary>
public class ObstacleCreature : CreatureBase {
    protected ObstacleCreatureFake m_FakeObstacle;

    protected bool m_AttackMode = false;
    protected bool m_ActingRandomly = false;
    protected Field m_PrevRandomField = null;

    /// <summary>
    /// Requires an ObstacleCreatureFake component on this GameObject; the creature starts on the
    /// fake's field.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        m_FakeObstacle = GetComponent<ObstacleCreatureFake>();
        ParentField = m_FakeObstacle.ParentField;
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();
        m_FakeObstacle.updatePosition();
    }

    public override void OnArrival(Field target) {
        base.OnArrival(target);
        m_FakeObstacle.ParentField = target;
        // The parent field can change while moving, so it is set again here to match the arrival
        // target.
        m_ParentField = target; // My field can change even while moving, this makes sure it is identical.!
        // Random roaming chains itself: each arrival starts the next random move unless the
        // creature is busy.
        if (!Busy && m_ActingRandomly)
            RandomMove();
    }

    protected override void Step() {
        base.Step();
        // Make sure my fake knows where I am.
        m_FakeObstacle.ParentField = m_ParentField;
    }

    public virtual void OnFakeActionStarted() {
        // Invoked when the object I have been following is starting to work on his nth action.
    }

    public virtual void OnFakeCreatureArrived(float workTime = 0.0f) {
        // Invoked when the object I've been following has received a new creature to work.
        
    }

    /// <summary>
    /// Overrides must free the fake's position.
    /// </summary>
    public virtual void OnNonPlayerCreatureArrived() {
        // This function MUST BE OVERWRITTEN. Don't forget to free up position of fake!
    }

    public virtual void OnFakeActionFinished() {
        // Here usually hunters are attracted towards working animal.
        // When he's done working he might try to eat the worker.

        // Enemies usually follow workers after he's finished.
        m_FakeObstacle.FakeDead = false; // Allow enemy to follow animal.
    }

    public virtual void PerformAIAction(string action) {
        // Override for AI behaviors.
    }

    /// <summary>
    /// The fake's field lock is cleared before destroying it, so the field does not keep a
    /// reference to a destroyed object.
    /// </summary>
    protected virtual void killYourself() {
        m_FakeObstacle.clearFieldLock();
        Destroy(m_FakeObstacle.gameObject);
        Destroy(gameObject);
    }

    /// <summary>
    /// dontRandomize forces a plain move and skips the chance of an AI action.
    /// </summary>
    public void RandomMove(bool dontRandomize = false) {
        if (!m_ActingRandomly) return;
        // Perform a random move unless you're busy right now.
        if (m_ParentField == null) return; // Can't move if you have no parent field.
        // Don't move if we allow this move to be decided randomly, and there is a chance of performing an action instead.:
        setAnimation("Run");
        // With ActionChance 0.3, about three in ten moves become an AI action, provided
        // RandomBehavior returns a name.
        if (!dontRandomize && UnityEngine.Random.value < m_CreatureData.Balance.ActionChance) {
            var action = m_CreatureData.Balance.RandomBehavior;
            if (!string.IsNullOrEmpty(action)) {
                PerformAIAction(action);
                return;
            }
        }
        var move_target = m_ParentField.getRandomNeighbor(m_PrevRandomField, this);
        // With no free neighbour, stepping back to the previous field keeps the creature from
        // getting stuck.
        if (move_target == null) move_target = m_PrevRandomField; // Choose prev field to avoid getting stuck.
        if (!IsTargetInRange(move_target)) move_target = m_PrevRandomField;
        // Remembered so the next random move can avoid walking straight back, unless it has no
        // other choice.
        m_PrevRandomField = m_ParentField;
        Goto_simple(move_target);
    }

    public virtual bool IsTargetInRange(Field target) {
        return true;
    }
}
