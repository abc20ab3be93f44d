/*
 * Draws a sprite marker under a target object or a field, coloured green, yellow or red by whether
 * its action can be taken now. Setting Target or FieldObj shows or hides it, and Update reruns
 * Show each frame while a Target is set. The marker's size comes from a bounding box in m_min and
 * m_max, taken from the first FrameAssist polygon or else a CircleCollider2D. SetPositionAndWidth
 * scales the sprite to that box's width and places it relative to the object.
 */
using UnityEngine;

public class Indicator : MonoBehaviour 
{
    public Color m_GreenColor;
    public Color m_YellowColor;
    public Color m_RedColor;

    private ObjectBase m_Target = null;
    private FieldThiefMode m_FieldObj = null;
    private SpriteRenderer m_Renderer;

    /// <summary>
    /// Bounding box of the outline relative to the object's position; it keeps its last values when
    /// neither a polygon nor a circle is found.
    /// </summary>
    private Vector2 m_min;
    private Vector2 m_max;

	// Target to update indicator on
	//
	public ObjectBase Target
    {
		get
		{
			return m_Target;
		}

		set
		{
            m_Target = value;
			if (value != null)
				Show();
			else
				Hide();
		}
	}

	// Target to update indicator on
	//
    public FieldThiefMode FieldObj
	{
		get
		{
			return m_FieldObj;
		}

		set
		{
            m_FieldObj = value;
			if (value != null)
				Show();
			else
				Hide();
		}
	}

	// Awake
	//
	void Awake()
	{
		m_Renderer = GetComponent<SpriteRenderer>();
		m_Renderer.enabled = false;

        m_min = new Vector2();
        m_max = new Vector2();
	}

    private void Show(bool isUpdate = false)
    {
        // A reachable field takes priority over a target and is always shown green.
        if(m_FieldObj != null && m_FieldObj.IsReachable)
        {
            m_Renderer.material.color = m_GreenColor;
            if(!isUpdate) PrepareIndicator();
            SetPositionAndWidth();
            m_Renderer.enabled = true;
            return;
        }

        if(m_Target == null || m_Target.Chained)
            return;
        if(!m_Target.isDead() || m_Target.areAnyCreaturesSent())
            return;
        if(!(Target is PowerUpStand) && m_Target.areAnyCreaturesSent())
            return;
		
        // Indicator color
	    //
        if(!m_Target.IsReachable && !m_Target.AllowActionWhenNotReachable)
            m_Renderer.material.color = m_RedColor;
        else if(m_Target.SetIndicatorRed)
            m_Renderer.material.color = m_RedColor;
        else if(!m_Target.hasEnoughHumanResorces())
            m_Renderer.material.color = m_RedColor;
        else if(!m_Target.canAffordAction(false) || !m_Target.canAffordActionSpecial(false))
            m_Renderer.material.color = m_YellowColor;
        else
            m_Renderer.material.color = m_GreenColor;
		
        // The colour is now chosen. It is red when the target is unreachable without an allowed
        // action, flagged by SetIndicatorRed or short of human resources; yellow when either
        // action can't be afforded; and green otherwise.
        m_Renderer.enabled = true;

        // Indicator position and width
        //
        if(m_Target.IndicatorValuesSet)
        {
            // Targets with preset values use their stored width as a uniform scale and their
            // stored position directly, skipping the bounding box.
            transform.localScale = Vector3.one * m_Target.IndicatorWidth;
            transform.position = m_Target.IndicatorPosition;
            renderer.sortingOrder = 100;
        }
        else
        {
            // Update calls Show without isUpdate, so the box is rebuilt from the outline every
            // frame.
            if(!isUpdate) PrepareIndicator();
            SetPositionAndWidth();
        }
    }
    
    void Update()
    {
        if(m_Target != null)
            Show();
    }

    private void Hide()
    {
        m_Renderer.enabled = false;
    }

    void PrepareIndicator()
    {
        FrameAssist indicatoFrame = null;

        if (m_Target != null)
            indicatoFrame = m_Target.GetComponent<FrameAssist>();
        else if (m_FieldObj != null)
            indicatoFrame = m_FieldObj.GetComponent<FrameAssist>();

        if (indicatoFrame == null)
        {
            PrepareIndicatorFromCircle();
            return;
        }

        // Indicator width
        //
        if (indicatoFrame.Points.Length == 0)
        {
            PrepareIndicatorFromCircle();
            return;
        }

        // Only the first polygon is used; the box starts at its first vertex and grows to cover
        // the rest.
        m_min.x = indicatoFrame.Points[0].Verts[0].x;
        m_max.x = m_min.x;
        m_min.y = indicatoFrame.Points[0].Verts[0].y;
        m_max.y = m_min.y;
        foreach (Vector2 v in indicatoFrame.Points[0].Verts)
        {
            if (m_min.x > v.x)
                m_min.x = v.x;

            if (m_max.x < v.x)
                m_max.x = v.x;

            if (m_min.y > v.y)
                m_min.y = v.y;

            if (m_max.y < v.y)
                m_max.y = v.y;
        }
    }

    void PrepareIndicatorFromCircle()
    {
        CircleCollider2D circleIndicatorFrame = null;

        if (m_Target != null)
            circleIndicatorFrame = m_Target.GetComponent<CircleCollider2D>();
        else if (m_FieldObj != null)
            circleIndicatorFrame = m_FieldObj.GetComponent<CircleCollider2D>();

        if (circleIndicatorFrame == null)
            return;

        // For example, centre (0, 1) and radius 2 give a box from (-2, -1) to (2, 3).
        m_min.x = circleIndicatorFrame.center.x - circleIndicatorFrame.radius;
        m_min.y = circleIndicatorFrame.center.y - circleIndicatorFrame.radius;
        m_max.x = circleIndicatorFrame.center.x + circleIndicatorFrame.radius;
        m_max.y = circleIndicatorFrame.center.y + circleIndicatorFrame.radius;
    }

    void SetPositionAndWidth()
    {
        // Scale is reset first so the sprite's own width is measured, then set to the box width
        // over it; a box 3 wide and a sprite 1.5 wide give scale 2.
        transform.localScale = Vector3.one;
        transform.localScale *= ((m_max.x - m_min.x) / renderer.bounds.size.x);

        Vector2 offset = Vector2.zero;
        float widthMod = 1f;
        Vector3 objectPos = Vector2.zero;
        if (m_Target != null)
        {
            if (m_Target.ObjectLevelObject.Balance != null)
            {
                offset = m_Target.ObjectLevelObject.Balance.IndicatorOffset;
                // A zero IndicatorWidthSizeMod keeps 1, and the cantOpen tag forces red over the
                // colour Show picked.
                if (m_Target.ObjectLevelObject.Balance.IndicatorWidthSizeMod != 0f)
                    widthMod = m_Target.ObjectLevelObject.Balance.IndicatorWidthSizeMod;
                if (m_Target.ObjectLevelObject.Balance.SpecialTag == "cantOpen")
                    m_Renderer.material.color = m_RedColor;
            }
            objectPos = m_Target.transform.position;
            // Centred on the box horizontally, and raised from its bottom edge by a third of the
            // already scaled sprite width.
            transform.position = new Vector3(objectPos.x + (m_max.x + m_min.x)/2f, objectPos.y + m_min.y + renderer.bounds.size.x/3f);
        }
        else if (m_FieldObj != null)
        {
            objectPos = m_FieldObj.transform.position;
            transform.position = objectPos;
            widthMod = 0.6f;
        }

        // The offset's y is negated, so a positive IndicatorOffset.y moves the marker down. The
        // scale is then averaged with 1, so a field's 0.6 gives 0.8 of the box width.
        transform.position += Vector3.Scale(offset, new Vector3(1f, -1f, 1f));
        transform.localScale *= ((widthMod + 1f) / 2f);
        renderer.sortingOrder = 100;
    }
}
