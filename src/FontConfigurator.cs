/*
 * On Start, takes the TextMeshPro component and applies a general set of text and material
 * overrides, then a second set chosen by the current language from LangManager, so language values
 * win where both are set. Each value acts only when it differs from a "leave as is" sentinel: an
 * all-zero color, a dilate of 0, or a size or spacing of 0 or less. Offsets have no sentinel; both
 * are added to the position.
 */
using System;
using UnityEngine;
using System.Linq;

[RequireComponent(typeof(TMPro.TextMeshPro))]
public class FontConfigurator : MonoBehaviour
{
    /// <summary>
    /// Per-language overrides; the entry whose Language equals LangManager.Instance.Language is
    /// used, and the first one wins if two share a language.
    /// </summary>
    [Serializable]
    public class Property
    {
        public SystemLanguage Language;
        public Color Color;
        [Range(-1, 1)]
        public float Dilate;
        [Range(-1, 1)]
        public float UnderlayDilate;
        public Color UnderlayColor;
        public bool UseSharedMaterial;
        public bool UnderLayOff;
        public float LineSpacing;
        public float FontSize;
        public Vector2 Offset;
    }

    [Serializable]
    public class GeneralProperty
    {
        public Color Color;
        [Range(-1, 1)]
        public float Dilate;
        [Range(-1, 1)]
        public float UnderlayDilate;
        public Color UnderlayColor;
        public bool UseSharedMaterial;
        public bool UnderlayOff;
        public float LineSpacing;
        public float FontSize;
        public Vector2 Offset;
    }




    public GeneralProperty m_GeneralProperty;
    public Property[] m_LanguageProperties;

    private TMPro.TextMeshPro m_TextMesh;

    void Awake()
    {
    }

    void Start()
    {
        m_TextMesh = GetComponent<TMPro.TextMeshPro>();
        SetupProperties();
    }

    private void SetupProperties()
    {
        // Fully transparent black is the sentinel meaning "keep the current color", so that exact
        // color can't be set through these properties.
        Color emptyColor = new Color(0, 0, 0, 0);

        if (m_GeneralProperty != null)
        {
            Material material;

            // Changes to fontSharedMaterial reach every text using that material, while
            // fontMaterial gives this text its own instance and leaves the others alone.
            if (m_GeneralProperty.UseSharedMaterial)
            {
                material = m_TextMesh.fontSharedMaterial;
            }
            else
            {
                material = m_TextMesh.fontMaterial;
            }

            if (m_GeneralProperty.Color != emptyColor)
            {
                m_TextMesh.color = m_GeneralProperty.Color;
            }


            if (m_GeneralProperty.UnderlayColor != emptyColor)
            {
                material.SetColor(TMPro.ShaderUtilities.ID_UnderlayColor, m_GeneralProperty.UnderlayColor);
            }

            if (m_GeneralProperty.Dilate != 0)
            {
                material.SetFloat(TMPro.ShaderUtilities.ID_FaceDilate, m_GeneralProperty.Dilate);
                // Dilation changes how far glyphs extend, so the mesh padding is recomputed from
                // the new material values.
                m_TextMesh.UpdateMeshPadding();
            }

            // Switching the underlay off takes precedence and UnderlayDilate is then ignored; with
            // UnderlayOff false and a dilate of 0, the keyword stays as the material had it.
            if (m_GeneralProperty.UnderlayOff)
            {
                material.DisableKeyword("UNDERLAY_ON");
            }
            else if (m_GeneralProperty.UnderlayDilate != 0)
            {
                material.EnableKeyword("UNDERLAY_ON");
                material.SetFloat(TMPro.ShaderUtilities.ID_UnderlayDilate, m_GeneralProperty.UnderlayDilate);
                m_TextMesh.UpdateMeshPadding();
            }

            if (m_GeneralProperty.FontSize > 0)
            {
                m_TextMesh.fontSize = m_GeneralProperty.FontSize;
            }

            if (m_GeneralProperty.LineSpacing > 0)
            {
                m_TextMesh.lineSpacing = m_GeneralProperty.LineSpacing;
            }

            // Translate moves relative to the current position in local space, so the general and
            // language offsets add up; for example (0, 0.1) then (0.05, 0) gives a net shift of
            // (0.05, 0.1).
            transform.Translate(m_GeneralProperty.Offset);
        }

        if (m_LanguageProperties == null)
        {
            return;
        }

        LangManager LM = LangManager.Instance;
        // With no entry for the current language, only the general settings stay applied.
        Property property = m_LanguageProperties.FirstOrDefault(x => x.Language == LM.Language);

        if (property == null)
        {
            return;
        }

        Material propertyMaterial;

        if (m_GeneralProperty.UseSharedMaterial)
        {
            propertyMaterial = m_TextMesh.fontSharedMaterial;
        }
        else
        {
            propertyMaterial = m_TextMesh.fontMaterial;
        }
        if (property.Color != emptyColor)
        {
            m_TextMesh.color = property.Color;
        }
        if (property.UnderlayColor != emptyColor)
        {
            propertyMaterial.SetColor(TMPro.ShaderUtilities.ID_UnderlayColor, property.UnderlayColor);
        }
        if (property.Dilate != 0)
        {
            propertyMaterial.SetFloat(TMPro.ShaderUtilities.ID_FaceDilate, property.Dilate);
            m_TextMesh.UpdateMeshPadding();
        }
        if (property.UnderLayOff)
        {
            propertyMaterial.DisableKeyword("UNDERLAY_ON");
        }
        else if (property.UnderlayDilate != 0)
        {
            propertyMaterial.EnableKeyword("UNDERLAY_ON");
            propertyMaterial.SetFloat(TMPro.ShaderUtilities.ID_UnderlayDilate, property.UnderlayDilate);
            m_TextMesh.UpdateMeshPadding();
        }
        if (property.FontSize > 0)
        {
            m_TextMesh.fontSize = property.FontSize;
        }
        if (property.LineSpacing > 0)
        {
            m_TextMesh.lineSpacing = property.LineSpacing;
        }

        transform.Translate(property.Offset);
    }

    /// <summary>
    /// Swaps in LangManager's LocalTMProFont with either the given material or the font's own. If
    /// the text's face alpha was 0 before the swap, the alpha is set back to 0 on the new material
    /// so hidden text stays hidden.
    /// </summary>
    private void SetupFontWithMaterial(Material customMaterial = null)
    {
        TMPro.TextMeshProFont targetFont = LangManager.Instance.LocalTMProFont;

        if (targetFont != null)
        {
            if (m_TextMesh.fontMaterial.GetColor(TMPro.ShaderUtilities.ID_FaceColor).a == 0)
            {
                m_TextMesh.font = targetFont;

                if (customMaterial != null)
                {
                    m_TextMesh.fontSharedMaterial = customMaterial;
                }
                else
                {
                    m_TextMesh.fontSharedMaterial = targetFont.material;
                }

                Color color = m_TextMesh.fontMaterial.GetColor(TMPro.ShaderUtilities.ID_FaceColor);
                color.a = 0;
                m_TextMesh.fontMaterial.SetColor(TMPro.ShaderUtilities.ID_FaceColor, color);
            }
            else
            {
                m_TextMesh.font = targetFont;

                if (customMaterial != null)
                {
                    m_TextMesh.fontSharedMaterial = customMaterial;
                }
                else
                {
                    m_TextMesh.fontSharedMaterial = targetFont.material;
                }
            }
        }
    }
}
