/*
 * A buy/change button placed over one villa upgrade element. Assigning Upgrade reparents the
 * button under that element, positions it from balance icon coordinates and picks a sprite set
 * through FrameAssist based on price and ownership. show, fadeIn and fadeOut tween the alpha. The
 * collider comes on only FADE_TIME after show(true), so touches are taken once the fade has run.
 * While frozen, fadeIn and fadeOut do nothing until show(true) unfreezes the button.
 */
using UnityEngine;

public class VillaUpgradeBuyButton : GuiBehavior
{
    const float FADE_TIME = 0.3f;
	public Sprite[] m_BuySprites;
	public Sprite[] m_ChangeSprites;
    public Sprite[] m_ProblemSprites;

    SpriteRenderer m_SpriteRenderer;

    VillaUpgradeElement m_Upgrade;
    public VillaUpgradeElement Upgrade
    {
        get { return m_Upgrade; }
        // The first sub-upgrade's icon position is applied first and is then overridden by the
        // element's own position when it has one; y is negated in both cases. Sprite choice
        // follows this order: unaffordable and unbought gives the problem sprites, unbought gives
        // the buy sprites, bought with a choice gives the change sprites, and bought with a single
        // option hides the button. For example, a cost of 500 with 300 money on an unbought
        // element gives the problem sprites.
        set { 
            m_Upgrade = value;
			transform.parent = value.transform;
			transform.localScale = new Vector3 (0.8f, 0.8f, 1);
			transform.localPosition = new Vector3(0,0,0);

			//First try to fallback to first upgrade for coordinates
			var data = value.Upgrades[0].Data;
			if (data.UpgradeIconPosition != null)
			{
				var position = (Vector2) data.UpgradeIconPosition;
				transform.position = new Vector2(position.x, -position.y);
			}
			data = value.Data;
			if (data.UpgradeIconPosition != null)
			{
				var position = (Vector2) data.UpgradeIconPosition;
				transform.position = new Vector2(position.x, -position.y);
			}
			m_Assist = GetComponent<FrameAssist>();
	        if (data.UpgradeCost > Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount &&
	            !value.IsBought)
	        {
                m_Assist.ReplaceFrames(m_ProblemSprites);
	        }else if (!value.IsBought)
			{
				m_Assist.ReplaceFrames(m_BuySprites);
			}
			else if (value.IsChangeable)
			{
				m_Assist.ReplaceFrames(m_ChangeSprites);
			}
			else 
			{ 
				show (false);
			}
        }
    }

    FrameAssist m_Assist;

    /// <summary>
    /// The button starts fully transparent and cannot be touched; show(true) is what reveals it.
    /// </summary>
    public override void Awake()
    {
        m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        m_SpriteRenderer.color = new Color(1, 1, 1, 0);
        enableCollision(false);
    }
    
    public void show(bool isTrue)
    {
        if (isTrue == true)
        {
			unFreeze();
            float alpha = 1.0f;
			if (m_Upgrade != null && m_Upgrade.IsChangeable)
			{
				alpha = 1.0f;
			}
            Utils.LeanFadeTo(gameObject, alpha, FADE_TIME, true, true, LeanTweenType.linear);
        }
        else
        {
            Utils.LeanFadeTo(gameObject, 0.0f, FADE_TIME, true, true, LeanTweenType.linear);
        }
        // show(false) cancels a pending SetCollider, so hiding right after showing leaves the
        // collider off.
        if (isTrue)
        {
            Invoke("SetCollider", FADE_TIME);
        }
        else
        {
            CancelInvoke("SetCollider");
            enableCollision(false);
        }
    }

    public void SetCollider()
    {
        enableCollision(true);
    }

	/// <summary>
	/// The button stays partly visible at 0.4 alpha but cannot be touched; the frozen flag is left
	/// as it is.
	/// </summary>
	public void showDisabled()
	{
		Utils.LeanFadeTo(gameObject, 0.4f, FADE_TIME, true, true, LeanTweenType.linear);
		enableCollision(false);
	}

    public void enableCollision(bool isTrue)
    {
        gameObject.collider2D.enabled = isTrue;
    }

    public void fadeIn()
    {
        var alpha = 1.0f;
        if (m_Upgrade != null && m_Upgrade.IsChangeable)
        {
            alpha = 1.0f;
        }
        if (!m_isFrozen)
            Utils.LeanFadeTo(gameObject, alpha, FADE_TIME, true, true, LeanTweenType.linear);
    }

    /// <summary>
    /// Dims the button to 0.4 alpha, or to 0.2 for a bought upgrade that can still be changed; the
    /// call is skipped while frozen.
    /// </summary>
    public void fadeOut()
    {
        var alpha = 0.40f;
        if (m_Upgrade != null && m_Upgrade.IsChangeable)
        {
            alpha = 0.20f;
        }
        if (!m_isFrozen)
            Utils.LeanFadeTo(gameObject, alpha, FADE_TIME, true, true, LeanTweenType.linear);
    }

    bool m_isFrozen = false;

    public void freeze()
    {
        m_isFrozen = true;   
    }

    public void unFreeze()
    {
        m_isFrozen = false;
    }
}
