/*
 * Shows the level's bonus design goal as a label in a frame whose width follows the text. Each
 * time a PlantActionFinished event fires, it restyles the label from the result of
 * BonusDesignGoals.CurrentResult. Start caches the frame pieces, sets the localized font and text,
 * binds the event and starts neutral; OnDestroy unbinds it. On desktop the frames of the dot and
 * three frame pieces change and a particle effect spawns, while on mobile only this object's own
 * frame changes. The m_Completed and m_Failed flags make the sound, frame pieces and effect change
 * only once per change of state.
 */
using UnityEngine;
using DPGameEvent;

public class GoalBonus : MonoBehaviour
{
    private GuiBehavior m_Beh = null;
    private GuiBehavior m_Dot = null;
    private GuiResizable m_Background;
    /// <summary>
    /// Set by MarkComplete and cleared by MarkNeutral and MarkFailed; with m_Failed it guards the
    /// one-time work in both Mark methods.
    /// </summary>
    private bool m_Completed = false;
    private bool m_Neutral = false;
    private bool m_Failed = false;
    private GuiBehavior m_BackgroundImg = null;
    private GuiBehavior m_FrameEndLeftImg = null;
    private GuiBehavior m_FrameEndRightImg = null;
    private GuiBehavior m_BackgroundRightImg = null;
    public Font m_BonusMobileFont = null;
    
    void Start()
    {
        m_Beh = gameObject.GetComponent<GuiBehavior>();
        m_Background = gameObject.GetComponent<GuiResizable>();
        
        // Children are matched by exact name, and backgroundW must hold a child named dot because
        // the Find result is dereferenced at once.
        foreach (Transform child in transform)
        {
            switch (child.name)
            {
                case "backgroundW":
                    m_FrameEndLeftImg = child.transform.GetComponent<GuiBehavior>();
                    m_Dot = child.transform.Find("dot").GetComponent<GuiBehavior>();
                    break;
                case "background":
                    m_BackgroundImg = child.transform.GetComponent<GuiBehavior>();
                    break;
                case "backgroundE":
                    m_FrameEndRightImg = child.transform.GetComponent<GuiBehavior>();
                    break;
            }
        }
        
        // The font is swapped before Text is set, so the width measured inside the setter comes
        // from the font shown.
        m_Beh.TMProLabel.font = Singleton<LangManager>.Instance.LocalTMProFont;
        m_Beh.TMProLabel.fontSharedMaterial = Singleton<LangManager>.Instance.LocalTMProFont.material;
        
        // On desktop the label shows the current level's bonus goal text, except in the QA test
        // scene, where it is left unset here.
        if (!MobileUtils.UseMobileGoals)
        {
            // Note: When making QA scene, the cached sharedSettings may not set properly due to random loaded order of the game.
            if (Application.loadedLevelName != "QATestScene")
                Text = Singleton<LangManager>.Instance.GetGoalText(Singleton<LevelManager>.Instance.CurrentLevel.BonusDesignGoal);
            
            // The desktop bonus goal ignores touches because its 2D collider is turned off.
            gameObject.collider2D.enabled = false; // Disable touch for Bonus Goal as per KON-318
        }
        else
        {
            Text = Singleton<LangManager>.Instance.GetText("bonusGoal");
        }
        // The handler is bound with this component as owner, so OnDestroy removes it with a single
        // Unbind(this).
        Singleton<EventManager>.Instance.Bind(GameEvent.PlantActionFinished, this, delegate(object param)
        {
            this.CheckBonusDesign();
        });

        MarkNeutral();
    }
    void OnDestroy()
    {
        // The manager is checked first so nothing is unbound once it no longer exists.
        if (Singleton<EventManager>.Instance)
            Singleton<EventManager>.Instance.Unbind(this);
    }
    private void CheckBonusDesign()
    {
        // Any result other than Complete or Fail gives the neutral look.
        BonusResult result = BonusDesignGoals.CurrentResult();
        switch(result)
        {
            case BonusResult.Complete:
                MarkComplete();
                break;
            case BonusResult.Fail:
                MarkFailed();
                break;
            default:
                MarkNeutral();
                break;
        }
    }
    public void MarkNeutral()
    {
        // Only this method null-checks m_Dot; clearing both flags lets the next Complete or Fail
        // play its one-time work again.
        if (m_Dot != null)
            m_Dot.FrameGlobal = 2;
        m_Completed = false;
        m_Failed = false;
        m_Beh.TMProLabel.color = new Color32(255, 255, 102, 255);
    }
    public void MarkComplete()
    {
        // The frame is set before the guard, so a repeated Complete re-applies it, while the
        // sound, frame pieces and effect happen only on the first call after a neutral or failed
        // state.
        if (!MobileUtils.UseMobileGoals)
        {
            m_Dot.FrameGlobal = 1;
        }
        else
        {
            m_Beh.FrameGlobal = 3;
        }
        
		if (m_Completed)
			return;

        m_Completed = true;
        m_Failed = false;
        if (!MobileUtils.UseMobileGoals)
        {
            m_BackgroundImg.FrameGlobal = 2;
            m_FrameEndLeftImg.FrameGlobal = 2;
            m_FrameEndRightImg.FrameGlobal = 2;
        }
        
        Singleton<AudioManager>.Instance.PlayFX("g_goal_bonus_complete");
        if(!MobileUtils.UseMobileGoals)
        {
            GameObject fx = Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
            PlayGoalEffect(fx.GetComponentInChildren<ParticleSystem>());
        }
    }
    
    public void MarkFailed()
    {
        // Works like MarkComplete: the frame is reapplied on every call, and the label colour,
        // frame pieces and effect change only when the state was not already failed. MarkNeutral
        // resets the label colour this sets.
        if (!MobileUtils.UseMobileGoals)
        {
            m_Dot.FrameGlobal = 0;
        }
        else
        {
            m_Beh.FrameGlobal = 5;
        }
        
		if (m_Failed)
			return;
        
        m_Completed = false;
        m_Failed = true;
        if (!MobileUtils.UseMobileGoals)
        {
            m_Beh.TMProLabel.color = new Color32(255, 102, 102, 255);
            
            m_BackgroundImg.FrameGlobal = 4;
            m_FrameEndLeftImg.FrameGlobal = 4;
            m_FrameEndRightImg.FrameGlobal = 4;
        }
        
        if(!MobileUtils.UseMobileGoals)
        {
            GameObject fx = Instantiate(IngameMenu.Instance.m_GoalEffectPrefab) as GameObject;
            PlayGoalEffect(fx.GetComponentInChildren<ParticleSystem>());   
        }
    }
    public string Text
    {
        set
        {
            // Does nothing before Start has cached m_Beh, so setting Text earlier is lost.
            if (m_Beh == null)
                return;

            m_Beh.TMProLabel.text = value;
            
            // The measured text width minus 5 becomes the desktop background's content width, and
            // its height is kept.
            float x = Utils.GetPixelSize(m_Beh.TMProLabel).x - 5f; // Padding correction
            
            if(!MobileUtils.UseMobileGoals)
            {
                m_Background.PixelContentSize = new Vector2(x, m_Background.PixelContentSize.y);
            }

            GameObject backgroundSprite = m_Beh.FindChild("backgroundE");
            if (backgroundSprite != null)
            {
                // The right end piece sits half the content width right of this object plus a
                // fifth of its own sprite width; with content width 200 and sprite width 40 it
                // lands 108 units right.
                if (!MobileUtils.UseMobileGoals)
                    backgroundSprite.transform.position = new Vector3(gameObject.transform.position.x + (m_Background.PixelContentSize.x*0.5f) + ((backgroundSprite.renderer as SpriteRenderer).sprite.rect.width * 0.2f), gameObject.transform.position.y, backgroundSprite.transform.position.z);
                else
                    backgroundSprite.transform.position = new Vector3(gameObject.transform.position.x + (m_Background.PixelContentSize.x*0.5f) + ((backgroundSprite.renderer as SpriteRenderer).sprite.rect.width * 0.2f), gameObject.transform.position.y, backgroundSprite.transform.position.z);
            }

            //frame positioning
            if (!MobileUtils.UseMobileGoals)
            {
                GuiResponsive rsp = gameObject.GetComponent<GuiResponsive>();
                // Shifts the frame left by half the content width and nine tenths of the end
                // sprite width, then right by 11; with the numbers above, -100 - 36 + 11 = -125.
                rsp.Offset = new Vector2(-m_Background.PixelContentSize.x*0.5f - ((backgroundSprite.renderer as SpriteRenderer).sprite.rect.width * 0.9f) + 11, rsp.Offset.y);
            }
        }
    }
    
    public void PlayGoalEffect(ParticleSystem fx)
    {
        // The effect is placed at the left edge of the label's rendered bounds, at centre x minus
        // the half-width. The coroutine runs on this component, so it stops if this object is
        // deactivated or destroyed.
        Transform label = transform.FindChild("label");
        Vector3 pos = label.renderer.bounds.center;
        pos.x -= label.renderer.bounds.extents.x;
        fx.transform.position = pos;
        StartCoroutine(Utils.PlayEffect(fx, true));
    }
    /// <summary>
    /// Follows the same layout steps as Text, except the desktop background height is fixed at 74
    /// rather than kept. Start leaves Text unset in the QA test scene, so this setter can fill the
    /// label there.
    /// </summary>
    public string SetQAText
    {
        set
        {
            if (m_Beh == null)
                return;

            m_Beh.TMProLabel.text = value;
            
            float x = Utils.GetPixelSize(m_Beh.TMProLabel).x - 5f; // Padding correction
            
            if(!MobileUtils.UseMobileGoals)
            {
                m_Background.PixelContentSize = new Vector2(x, 74f);
            }

            GameObject backgroundSprite = m_Beh.FindChild("backgroundE");
            if (backgroundSprite != null)
            {
                if (!MobileUtils.UseMobileGoals)
                    backgroundSprite.transform.position = new Vector3(gameObject.transform.position.x + (m_Background.PixelContentSize.x*0.5f) + ((backgroundSprite.renderer as SpriteRenderer).sprite.rect.width * 0.2f), gameObject.transform.position.y, backgroundSprite.transform.position.z);
                else
                    backgroundSprite.transform.position = new Vector3(gameObject.transform.position.x + (m_Background.PixelContentSize.x*0.5f) + ((backgroundSprite.renderer as SpriteRenderer).sprite.rect.width * 0.2f), gameObject.transform.position.y, backgroundSprite.transform.position.z);
            }

            //frame positioning
            if (!MobileUtils.UseMobileGoals)
            {
                GuiResponsive rsp = gameObject.GetComponent<GuiResponsive>();
                rsp.Offset = new Vector2(-m_Background.PixelContentSize.x*0.5f - ((backgroundSprite.renderer as SpriteRenderer).sprite.rect.width * 0.9f) + 11, rsp.Offset.y);
            }
        }
    }
}
