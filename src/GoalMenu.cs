/*
 * Runs the goal panel. Awake caches the goal title frame and the bonusGoal child. On desktop it
 * swaps in a separately spawned bonus goal when the level has one, while on mobile it hides the
 * bonus button when the level has none. Start resets the counters and builds the title: the
 * [AMOUNT] marker is stripped on desktop and filled with an accomplished/total count on mobile.
 * Click handlers and enable state go to the goal children and the bonus goal, and goals registered
 * for moving are updated one at a time on timed Invoke calls.
 */
using UnityEngine;
using System.Collections.Generic;
using DPGameEvent;

public class GoalMenu : MonoBehaviour
{
    private Vector2 m_GoalBonusDefaultRspOffset;
    
    public GameObject m_GoalBonusPrefab = null;
    public GameObject m_MobileGoalBonusPrefab = null;
    public Vector2 m_GoalBonusPosition;

    public GoalBonus m_GoalBonus
    {
        get;
        private set;
    }
    
    private GuiBehavior m_GoalTitleFrame;
    private TMPro.TextMeshPro m_GoalTitle;
    /// <summary>
    /// Created on first registration; TryGoalUpdate is only scheduled after that, so it never reads
    /// this while null.
    /// </summary>
    private List<Goal> m_RegisteredGoals = null;
    private GuiBehavior m_GoalBonusButton;

    /// <summary>
    /// Null on desktop, which makes SetGoalsCount do nothing there; on mobile it holds the raw
    /// goals text with its [AMOUNT] marker.
    /// </summary>
    private string m_GoalTextTemplate;

    public string GoalTitle 
    {
        get
        {
            return m_GoalTitle != null ? m_GoalTitle.text : string.Empty;
        }

        set
        {
            if (m_GoalTitle != null)
                m_GoalTitle.text = value;
        }
    }
    public bool GoalTitleActive
    {
        get
        {
            // True only when the frame's normal index is 1; false when there is no title frame.
            return m_GoalTitleFrame != null ? m_GoalTitleFrame.FrameNormal == 1 : false;
        }

        set
        {
            if (m_GoalTitleFrame != null)
                m_GoalTitleFrame.FrameGlobal = value ? 1 : 0;
        }
    }
    
    private int m_AccomplishedGoalsCount;
    private int m_GoalCount;

    private bool m_IsEnabled;
    
    public int AccomplishedGoalsCount
    {
	    get
	    {
		    return m_AccomplishedGoalsCount;
	    }

	    set
	    {
		    m_AccomplishedGoalsCount = value;

            // Both counters rebuild the title at once. The template is null on desktop, so there
            // the title is left as it is.
            SetGoalsCount();
	    }
    }

    public int GoalCount
    {
	    get
	    {
		    return m_GoalCount;
	    }

	    set
	    {
		    m_GoalCount = value;

            SetGoalsCount();
	    }
    }

    public GuiBehavior.MouseDelegate OnMouseClick
    {
        set
        {
            // Needs a child named goal. The bonus goal also gets the handler, whichever instance
            // m_GoalBonus points at.
            GuiBehavior[] behaviours = transform.FindChild("goal").GetComponentsInChildren<GuiBehavior>();
            foreach (GuiBehavior behavior in behaviours)
                behavior.OnMouseClick = value;

            if (m_GoalBonus != null)
                m_GoalBonus.GetComponent<GuiBehavior>().OnMouseClick = value;
        }
    }

    public bool EnableButtons
    {
        get
        {
            return m_IsEnabled;
        }

        set
        {
            m_IsEnabled = value;

            Collider2D[] colliders = transform.FindChild("goal").GetComponentsInChildren<Collider2D>();
            foreach (Collider2D collider in colliders)
                collider.enabled = m_IsEnabled;

            if (m_GoalBonus != null)
                m_GoalBonus.collider2D.enabled = m_IsEnabled;
        }
    }

	// Awake
	//
	void Awake()
	{
        foreach (Transform child in transform)
        {
            switch (child.name)
            {
                case "goal":
                    m_GoalTitleFrame = child.GetComponent<GuiBehavior>();
                    m_GoalTitle = child.GetComponentInChildren<TMPro.TextMeshPro>();
                    break;

                case "bonusGoal":
                    m_GoalBonus = child.GetComponent<GoalBonus>();
                    m_GoalBonusButton = child.GetComponent<GuiBehavior>();
                    // The child's starting offset is kept so LumiaGUICorrection always works from
                    // it, not from an already shifted value.
                    m_GoalBonusDefaultRspOffset = child.GetComponent<GuiResponsive>().Offset;
                    break;
            }
        }

        if (!MobileUtils.UseMobileGoals)
        {
            if(m_GoalBonusPrefab != null && Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal != string.Empty) 
            {
                // m_GoalBonus is repointed to the spawned instance, so OnMouseClick, EnableButtons
                // and LumiaGUICorrection then act on it rather than on the bonusGoal child.
                GameObject goalBonusObject = Instantiate(m_GoalBonusPrefab) as GameObject;
                m_GoalBonus = goalBonusObject.GetComponent<GoalBonus>();
            }
        }
        else
        {
            if (Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal == string.Empty)
                Utils.SetVisible(m_GoalBonusButton.gameObject, false);
        }
	}

	// Start
	//
	void Start()
	{
        m_IsEnabled = true;
        m_GoalCount = 0;
        m_AccomplishedGoalsCount = 0;
        GoalTitleActive = false;

        if (!MobileUtils.UseMobileGoals)
        {
            m_GoalTextTemplate = null;
            GoalTitle = Singleton<LangManager>.Instance.GetText("goals").Replace("[AMOUNT]", string.Empty);
        }
        else
        {
            m_GoalTextTemplate = Singleton<LangManager>.Instance.GetText("goals");
            Transform goalTransform = transform.FindChild("goal");

            // The title frame shows frame 1 in its click, hover and disabled states.
            m_GoalTitleFrame.FrameMouseClick = 1;
            m_GoalTitleFrame.FrameMouseOver = 1;
            m_GoalTitleFrame.FrameDisabled = 1;
            
            GuiBehavior beh = gameObject.GetComponent<GuiBehavior>();
            
            // Fills the title with (0/0) before the label width is measured, so the background is
            // sized with the count text.
            SetGoalsCount();
            float x = Utils.GetPixelSize(beh.TMProLabel).x;

            GuiResizable guiResizable = gameObject.GetComponentInChildren<GuiResizable>();
            guiResizable.PixelContentSize = new Vector2(x, guiResizable.PixelContentSize.y );

            GameObject backgroundSprite = null;

            if (!MobileUtils.UseMobileGoals)
            {
                backgroundSprite = goalTransform.FindChild("dot").gameObject;
                if (backgroundSprite != null)
                    backgroundSprite.transform.position = new Vector3(goalTransform.position.x - (guiResizable.PixelContentSize.x*0.5f) - ((backgroundSprite.renderer as SpriteRenderer).sprite.rect.width * 0.2f), goalTransform.position.y, backgroundSprite.transform.position.z);
                
                GuiResponsive rsp = gameObject.GetComponent<GuiResponsive>();
                rsp.Offset = new Vector2(guiResizable.PixelContentSize.x*0.5f - 44, rsp.Offset.y);
            }
        }
	}
    
    public void LumiaGUICorrection(float offsetCorrection)
    {
        // Landscape left shifts the bonus goal left from its default by offsetCorrection, so a
        // default x of 10 with a correction of 4 gives 6. Landscape right restores the default,
        // and other orientations leave the offset as it is.
        if (Screen.orientation == ScreenOrientation.LandscapeLeft)
        {
            m_GoalBonus.GetComponent<GuiResponsive>().Offset = new Vector2(m_GoalBonusDefaultRspOffset.x - offsetCorrection, m_GoalBonusDefaultRspOffset.y);
        }
        else if (Screen.orientation == ScreenOrientation.LandscapeRight)
        {
            m_GoalBonus.GetComponent<GuiResponsive>().Offset = new Vector2(m_GoalBonusDefaultRspOffset.x, m_GoalBonusDefaultRspOffset.y);
        }
    }

    private void SetGoalsCount()
    {
        if (m_GoalTextTemplate != null)
            GoalTitle = m_GoalTextTemplate.Replace("[AMOUNT]", "(" + m_AccomplishedGoalsCount + "/" + m_GoalCount + ")");
    }
    
    public void RegisterGoalForMoving(Goal goal)
    {
        if (m_RegisteredGoals == null) 
            m_RegisteredGoals = new List<Goal>();
    
        m_RegisteredGoals.Add(goal);
    
        // A call is scheduled only if none is pending, so goals registered within the same second
        // share one first call after 1 s.
        if (!IsInvoking("TryGoalUpdate"))
            Invoke("TryGoalUpdate", 1.0f);
    }
    
    void TryGoalUpdate()
    {
        if (m_RegisteredGoals.Count == 0)
            return;
    
        // Goals are handled first in, first out. Remove drops the first matching entry, which is
        // this one, so a goal registered twice is updated twice.
        Goal goal = m_RegisteredGoals[0];
        m_RegisteredGoals.Remove(goal);
    
        goal.UpdateGoalsPosition();
    
        // While goals remain, any pending call is replaced by one in 0.5 s; three goals registered
        // together are updated at 1.0, 1.5 and 2.0 s.
        if (m_RegisteredGoals.Count >= 1)
        {
            if (IsInvoking("TryGoalUpdate"))
                CancelInvoke("TryGoalUpdate");
    
            Invoke("TryGoalUpdate", 0.5f);
        }
    }
}
