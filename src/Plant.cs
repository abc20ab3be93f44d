/*
 * Plant obstacle that is grown to a level the player picks and may then turn into a water plant or
 * become free to regrow. scheduleAction either opens the choice menu or calls BuildByChoice, which
 * stores the pending level and living frame and schedules the base action. OnActionFinish commits
 * the level, counts trophies, and then either switches to the "Water" subtype or sets
 * CanChangeType. While CanChangeType is set, the original creature list and work animation are
 * used, costs are zero, and goals are ignored. DamageMe resets all of this state, and Save and
 * Load persist it.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using LunyTools;

public class Plant : Obstacle {
    /// <summary>
    /// Committed level, which is copied from m_SelectedGrownLevel only when an action finishes.
    /// </summary>
    private int m_GrownLevel;
    private int m_SelectedGrownLevel;

    /// <summary>
    /// CanChangeType marks a grown plant that may pick a new type, and TypeLocked is set once a
    /// creature has arrived.
    /// </summary>
    private bool m_CanChangeType = false;
    private bool m_TypeLocked = false;

    /// <summary>
    /// isDead compares GetFrameForIsDead with m_DeadFrame, and m_LivingFrame is the frame reported
    /// for the living state.
    /// </summary>
    private int m_DeadFrame = 0;
    private int m_LivingFrame = 0;

    private bool m_ScoreCollected = false;
    private bool m_IsWaterPlant = false;

    /// <summary>
    /// Highest level offered for this plant type, taken from the level's AvailablePlants list, or 1
    /// if the type is not listed.
    /// </summary>
    private int m_AvailablePlantLevel;

    /// <summary>
    /// Balance ID, creature list and work animation captured in Start, so they can be restored
    /// after switchSubType changes the subtype.
    /// </summary>
    private string m_originalBalanceID;
    private Dictionary<HumanResourceType, int> m_OriginalCreatureTypesList;
    private string m_originalWorkAnimation;

    public bool CanChangeType {
		get{
			return m_CanChangeType;
		}
		set{
			m_CanChangeType = value;
		}
	}

	public int GrownLevel{
		get{ return m_GrownLevel;}
		set{m_GrownLevel = value;}
	}

    public int AvailablePlantLevel {
        get { return m_AvailablePlantLevel; }
    }

    public string OriginalBalanceID {
        get { return m_originalBalanceID; }
    }

    public string PlantType {
        // For example, with grown level 2 this is the original balance ID followed by "2".
        get { return m_originalBalanceID + m_GrownLevel.ToString(); }
    }
	// Use this for initialization
	protected override void Start () {
		// Before we're done here check if frame loads.
		// >> We need to reset our grown level in advance.<<
		m_GrownLevel = 0;
        m_SelectedGrownLevel = 0;
        m_CanChangeType = false;
        m_DeadFrame = 0;
        m_LivingFrame = 1;
        m_IsWaterPlant = false;

		// In level "c04", a plant whose frame is already above zero starts locked and free to
		// change type. Its goal registration is queued with Invoke instead of running inside
		// Start.
		if (Application.loadedLevelName == "c04" && m_FrameAssist.Frame > 0){
			m_TypeLocked = true;
			m_CanChangeType = true;
			Invoke("C04_registerGoal", 0f);

		}

        base.Start();

        m_originalBalanceID = m_LevelObject.BalanceID;
        
        m_OriginalCreatureTypesList = new Dictionary<HumanResourceType, int>();
        m_originalWorkAnimation = m_LevelObject.Balance.WorkAnim;
        // Copies the entries into a new dictionary, so later changes to m_CreatureTypesList do not
        // alter the originals.
        foreach (var key_val in m_CreatureTypesList) {
            m_OriginalCreatureTypesList.Add(key_val.Key, key_val.Value);
        }
        var subtype = m_LevelObject.BalanceID;
        // Removes the five-character "plant" suffix, so an ID "tomatoplant" gives "tomato". An ID
        // shorter than five characters makes Substring throw.
        var planttype = subtype.Substring(0, subtype.Length - "plant".Length);
        // The list holds name and level pairs separated by spaces. With "tomato 3 corn 1", a
        // "tomato" plant gets level 3, and names are matched ignoring case.
        string[] available_plants = Singleton<LevelManager>.Instance.CurrentLevel.AvailablePlants.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        
        m_AvailablePlantLevel = 1;
        for (int i = 0; i < available_plants.Length; i += 2) {
            if (String.Equals(planttype, available_plants[i], StringComparison.OrdinalIgnoreCase)) {
                m_AvailablePlantLevel = Utils.ToInt(available_plants[i + 1], 0);
                break;
            }
        }
	}

    public override void Save(StateContext ctx) {
        base.Save(ctx);
        ctx["grownLevel"] = m_GrownLevel;
        ctx["selectedGrownLevel"] = m_SelectedGrownLevel;
        ctx["canChangeType"] = m_CanChangeType;
        ctx["deadFrame"] = m_DeadFrame;
        ctx["livingFrame"] = m_LivingFrame;
        ctx["isWaterPlant"] = m_IsWaterPlant;
        ctx["typeLocked"] = m_TypeLocked;
    }

	public override void Load(StateContext ctx){
		base.Load(ctx);
		m_GrownLevel = Convert.ToInt32(ctx["grownLevel"]);
        m_CanChangeType = Convert.ToBoolean(ctx["canChangeType"]);
        m_SelectedGrownLevel = Convert.ToInt32(ctx["selectedGrownLevel"]);
        m_DeadFrame = Convert.ToInt32(ctx["deadFrame"]);
        m_LivingFrame = Convert.ToInt32(ctx["livingFrame"]);
        m_IsWaterPlant = Convert.ToBoolean(ctx["isWaterPlant"]);
		m_TypeLocked = Convert.ToBoolean(ctx["typeLocked"]);

        // The water subtype is not among the saved values, so it is rebuilt from the saved flag.
        if (m_IsWaterPlant) {
            switchSubType(m_originalBalanceID + "Water", false);
            resetCreatureCounters();
        }
	}

	/// <summary>
	/// CanChangeType is cleared while ObjectActionFinish is triggered, so IgnoreGoal returns false
	/// for the handlers, and it is set again afterwards.
	/// </summary>
	private void C04_registerGoal(){
		m_CanChangeType = false;
		Singleton<EventManager>.Instance.Trigger(GameEvent.ObjectActionFinish, this);
		m_CanChangeType = true;
	}

    /// <summary>
    /// An attacked plant never counts as dead. Otherwise the plant is dead when its frame equals
    /// m_DeadFrame, or whenever it may change type.
    /// </summary>
    public override bool isDead() {
        if (IsAttacked) {
            return false;
        }
        return m_FrameAssist.GetFrameForIsDead() == m_DeadFrame || m_CanChangeType;
    }

    public void BuildByChoice(int level) {
        m_SelectedGrownLevel = level;
        
		// A water plant that may change type uses frames offset by 4, so level 2 shows frame 6.
		// Any other plant uses the level itself as its frame.
		if(m_CanChangeType && m_IsWaterPlant){ // Mexico
			m_LivingFrame = level + 4;
		}
		else{
			m_LivingFrame = level;
		}
        // Calls the base scheduleAction directly, because the override would open the choice menu
        // again.
        base.scheduleAction();
    }

    protected override void ShowInactiveChoiceMenu() {
        // The menu is shown only when more than one level exists and the plant is not a water
        // plant.
        if (AvailablePlantLevel != 1 && !m_IsWaterPlant) {
            IngameMenu.Instance.ChoiceMenu.Show(this, false);
        }
    }

    protected override void scheduleAction() {
        ChoiceMenu menu = IngameMenu.Instance.ChoiceMenu;
        // A plant free to change type always gets the menu. A locked water plant schedules only
        // while water is still owed. A fresh plant with a single level is built at level 1 at
        // once, and any other fresh plant gets the menu.
        if (m_CanChangeType) {
            menu.Show(this);
        }
        else if (m_TypeLocked) {
            if (m_IsWaterPlant) {
                if (getRemainingWaterCost() != 0) {
                    base.scheduleAction();
                }
            }
        }
        else {
            if (AvailablePlantLevel == 1) {
                BuildByChoice(1);
            }
            else {
                menu.Show(this);
            }
        }
    }

	public override void OnCreatureArrived(CreatureBase creature) {
        // The first creature to arrive fixes the type.
        if (!m_TypeLocked || m_CanChangeType) {
            m_TypeLocked = true;
		}
		base.OnCreatureArrived (creature);
	}
		

    protected override void OnActionFinish() {
        m_GrownLevel = m_SelectedGrownLevel;
        base.OnActionFinish();

        // Only a fresh growth is counted toward the plant trophy, not a regrow or a watering.
        if (!CanChangeType && !m_IsWaterPlant) {
            var save = Singleton<SaveManager>.Instance.ProfileData;
            save.TrophyPlantCount++;

            var social = Singleton<SocialManager>.Instance;
            
            if(Singleton<SocialManager>.Instance.IsProgressive) {

                float current = save.TrophyPlantCount;
                float trophy = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealPlants").TrophyForGold;
                // Progress is a percentage clamped to 100, so 50 plants against a gold threshold
                // of 250 report 20.
                float progress = Mathf.Clamp((current / trophy) * 100f, 0f, 100f);
                
                social.ReportAchievement("trophyRealPlants", progress, true);
            }

            // Each unlock fires only when the count equals its threshold exactly, once as the
            // count passes 20, 100 or 250.
            switch(save.TrophyPlantCount) {
                case 20:
                    save.UnlockTrophy("trophyRealPlants", TrophyKind.LEVEL1);
                    break;
                case 100:
                    save.UnlockTrophy("trophyRealPlants", TrophyKind.LEVEL2);
                    break;
                case 250:
                    if(!Singleton<SocialManager>.Instance.IsProgressive) {
                        social.ReportAchievement("trophyRealPlants", 100, true);
                    }
                    save.UnlockTrophy("trophyRealPlants", TrophyKind.LEVEL3);
                    break;
            }
        }

        // A balance tagged "water" turns the plant into a water plant. The current frame becomes
        // the dead frame, and the living frame sits 4 above it.
        if (m_LevelObject.Balance.SpecialTag == "water") {
            m_DeadFrame = m_FrameAssist.Frame;
            m_LivingFrame = m_FrameAssist.Frame + 4;
            m_IsWaterPlant = true;
            switchSubType(m_originalBalanceID + "Water", false);
        }
        else if (m_IsWaterPlant) {
	            CheckGoals(); // We want to time our goal properly when it's multi-arrival.
	            // While water is still owed, the creature counters are reset so another trip is
	            // needed. Once watering is complete, it counts toward the watering trophy at 10,
	            // 100 and 250.
	            if (getRemainingWaterCost() != 0) {
	                resetCreatureCounters();
	            }
	            else {
                    if (!CanChangeType) {
                        var save = Singleton<SaveManager>.Instance.ProfileData;
                        save.TrophyWateringCount++;

                        var social = Singleton<SocialManager>.Instance;
                        
                        if (Singleton<SocialManager>.Instance.IsProgressive) {

                            float current = save.TrophyWateringCount;
                            float trophy = Singleton<BalanceManager>.Instance.GetTrophyByRealId("trophyRealWatering").TrophyForGold;
                            float progress = Mathf.Clamp((current / trophy) * 100f, 0f, 100f);                            
                            
                            social.ReportAchievement("trophyRealWatering", progress, true);
                        }

                        switch (save.TrophyWateringCount) {
                            case 10:
                                save.UnlockTrophy("trophyRealWatering", TrophyKind.LEVEL1);
                                break;
                            case 100:
                                save.UnlockTrophy("trophyRealWatering", TrophyKind.LEVEL2);
                                break;
                            case 250:
                                if (!Singleton<SocialManager>.Instance.IsProgressive) {
                                    social.ReportAchievement("trophyRealWatering", 100, true);
                                }
                                save.UnlockTrophy("trophyRealWatering", TrophyKind.LEVEL3);
                                break;
                        }
                    }

                    if (AvailablePlantLevel > 1) { // If we only have one plant level we need to stay "grown"
                        m_CanChangeType = true;
                        resetCreatureCounters();
                    }
                }
        }
        else if (AvailablePlantLevel > 1) { // If we only have one plant level we need to stay "grown"
            // After a normal growth with more than one level available, the plant becomes free to
            // pick a new type.
            m_CanChangeType = true;
            resetCreatureCounters();
        }
        // PlantActionFinished is triggered on every path through OnActionFinish.
        Singleton<EventManager>.Instance.Trigger(GameEvent.PlantActionFinished, this);
    }

	protected override int getLivingOverlayFrame(){
		return m_LivingFrame;
	}
	
    protected override int getLivingFrame() {
        return m_LivingFrame;
    }

    public override string getObjectWorkAnimation() {
        if (m_CanChangeType) {
            return m_originalWorkAnimation;
        }
        return base.getObjectWorkAnimation();
    }
    public override int[] getObjectCosts() {
        if (m_CanChangeType) {
            // Zero-filled arrays make choosing a new type cost nothing.
            return new int[BalanceManager.ObjectData.COSTS_COUNT];
        }
        return base.getObjectCosts();
    }
    public override int[] getObjectSpecialCosts() {
        if (m_CanChangeType) {
            return new int[BalanceManager.ObjectData.SPECIAL_COSTS_COUNT];
        }
        return base.getObjectSpecialCosts();
    }
    public override Dictionary<HumanResourceType, int> getCreatureTypesList() {
        if (m_CanChangeType) {
            // Returns the list captured in Start, so regrowing needs the original creatures and
            // not those of the current subtype.
            return m_OriginalCreatureTypesList;
        }
        return base.getCreatureTypesList();
    }

    public override bool IgnoreGoal() {
        return m_CanChangeType;
    }

    public override bool IsDamageable() {
        // Only a plant whose frame is above zero can be damaged.
        return m_FrameAssist.Frame > 0;
    }

    public override void BeforeDamageMe() {
        ChoiceMenu menu = IngameMenu.Instance.ChoiceMenu;
        // Hides the choice menu if it targets this plant.
        if (menu.Target == this) {
            menu.Hide();
        }
    }

    public override void DamageMe() {
        // Returns the plant to its state as set up in Start: level 0, living frame 1, dead frame
        // 0, original subtype and every flag cleared.
        makeDead();
        m_GrownLevel = 0;
        m_LivingFrame = 1;
        m_DeadFrame = 0;
        switchSubType(m_originalBalanceID, true);
        m_TypeLocked = false;
        m_CanChangeType = false;
        m_IsWaterPlant = false;
        m_HasWater = 0;
        base.DamageMe();
    }

    public override void CheckGoals() {
        // Water plants still waiting for water and grown plants waiting for a new type do not
        // count towards goals.
        if (m_IsWaterPlant && getRemainingWaterCost() != 0) {
            return;
        }
        if (!m_IsWaterPlant && m_CanChangeType) {
            return;
        }
        base.CheckGoals();
    }

    public override void OnFixAllButtonPressed() {
        // Awards the score at most once. It then finishes the growth action and sets m_HasWater to
        // the negative of the balance water amount, and a second finish runs if the plant still
        // counts as dead.
        m_GrownLevel = 1;
        if (isDead()) {
            if (!m_ScoreCollected) {
                int score = ObjectLevelObject.Balance.Score;
                if (score != 0) {
                    GameWorld.Instance.addToScore(score);
                }
                m_ScoreCollected = true;
            }
            OnActionFinish();

            m_HasWater = -m_LevelObject.Balance.Water;
            if (isDead()) {
                OnActionFinish();
            }
        }
    }

    /// <summary>
    /// Returns 0 when nothing applies to the plant, 1 when it needs action but cannot get one now,
    /// and 2 when it is actionable.
    /// </summary>
    public override int GetRaycastPriority() {
        if (m_ParentField == null)
            return 0;
        if (!isDead())
            return 0; // Cant do anything with a living plant.
        if (!m_ParentField.IsReachable)
            return 1; // Cant do anything with a plant which cant be reached more.
        if (!canAffordAction(false))
            return 1; // Cant even afford to do an action currently so why bother
        if (!hasEnoughHumanResorces())
            return 1; // Well we couldn't do action either way ...
        if (m_IsWaterPlant && getRemainingWaterCost() == 0)
            return 1; // Mexico: Plant needs watering, which was all done now.
        if (!m_IsWaterPlant && m_CanChangeType)
            return 1; // Mexico: Grown plant, ready to pick another type.
        return 2;

    }
}
