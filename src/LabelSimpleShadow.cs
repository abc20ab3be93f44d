/*
 * Makes a drop shadow for this object's TextMesh. At Start it instantiates the prefab shifted by
 * the offsets, copies the label's font, text and layout onto it, tints it with ShadowColor and
 * parents it to the label. The copy is made once, so later changes to the text or to the offset
 * properties don't reach the shadow.
 */
using UnityEngine;

public class LabelSimpleShadow : MonoBehaviour
{
    public TextMesh m_LabelPrefab;

    private TextMesh m_ShadowLabel;

    public float m_OffsetX = 0f;
    public float m_OffsetY = 0f;

    public Color m_ShadowColor = new Color(0f, 0f, 0f);

    #region properties

    public float OffsetX
    {
        get { return m_OffsetX; }
        set { m_OffsetX = value; }
    }

    public float OffsetY
    {
        get { return m_OffsetY; }
        set { m_OffsetY = value; }
    }

    public Color ShadowColor
    {
        get { return m_ShadowColor; }
        set { m_ShadowColor = value; }
    }

    public TextMesh ShadowLabel
    {
        get { return m_ShadowLabel; }
    }

    #endregion

    void Awake()
    {
    }
    void Start()
    {
        m_ShadowLabel = Instantiate(m_LabelPrefab, new Vector3(gameObject.transform.position.x + m_OffsetX, gameObject.transform.position.y + m_OffsetY, gameObject.transform.position.z), gameObject.transform.rotation) as TextMesh;
        SetUpShadowLabel();
    }

    private void SetUpShadowLabel()
    {
        TextMesh textMesh = gameObject.GetComponent<TextMesh>();

        m_ShadowLabel.font = textMesh.font;
        m_ShadowLabel.text = textMesh.text;
        m_ShadowLabel.fontSize = textMesh.fontSize;
        m_ShadowLabel.fontStyle = textMesh.fontStyle;
        m_ShadowLabel.characterSize = textMesh.characterSize;
        m_ShadowLabel.alignment = textMesh.alignment;
        m_ShadowLabel.renderer.material = textMesh.renderer.material;
        m_ShadowLabel.color = ShadowColor;
        // Parenting keeps the shadow moving with the label, and a sorting order one below the
        // label's draws it behind the label in the same sorting layer.
        m_ShadowLabel.transform.parent = textMesh.transform;

        m_ShadowLabel.renderer.sortingOrder = textMesh.renderer.sortingOrder - 1;
        m_ShadowLabel.renderer.sortingLayerName = textMesh.renderer.sortingLayerName;
    }
}
