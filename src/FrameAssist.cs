/*
 * Shows one sprite of a frame list on the SpriteRenderer and, when a PolygonCollider2D is present,
 * swaps its points to the matching Points entry. Setting Frame changes the sprite, caches the
 * index in m_Frame and updates the collider. Reading Frame finds the index by matching the shown
 * sprite's name in Frames. The component also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FrameAssist : MonoBehaviour
{
    SpriteRenderer m_SpriteRenderer;
    int m_Frame;

    [System.Serializable]
    public class ColliderPolygons
    {
        public Vector2[] Verts;

        public ColliderPolygons(Vector2[] verts)
        {
            Verts = verts;
        }
    }

    public Sprite[] Frames;
    public ColliderPolygons[] Points;

    public void Awake()
    {
        // -1 marks "no index known yet", which GetFrameForIsDead resolves by reading Frame.
        m_Frame = -1;
    }
    public int GetFrameForIsDead()
    {
        if (m_Frame == -1)
        {
            return Frame;
        }
        return m_Frame;
    }

    public int Frame
    {
        set
        {
            if (m_SpriteRenderer == null)
                m_SpriteRenderer = renderer as SpriteRenderer;
            // Out-of-range values are ignored, leaving the sprite, the cached index and the
            // collider unchanged.
            if ((value < 0) || (value >= Length))
                return;
            m_SpriteRenderer.sprite = Frames[value];
            m_Frame = value;
            ApplyNewColliosnPoints();

        }
        get
        {
            if (m_SpriteRenderer == null)
                m_SpriteRenderer = renderer as SpriteRenderer;
            if (Frames != null)
            {
                if (m_SpriteRenderer == null || m_SpriteRenderer.sprite == null)
                    return 0;
                // Matching is by name, so the lowest index with that name wins; a null entry
                // before a match gives -1, and an unmatched name gives 0.
                string s = m_SpriteRenderer.sprite.name;
                for (int i = 0; i < Frames.Length; i++)
                {
                    if (Frames[i] == null)
                        return -1;
                    if (Frames[i].name == s)
                    {
                        m_Frame = i;
                        return i;
                    }
                }
            }
            m_Frame = 0;
            return 0;
        }
    }

    public int Length
    {
        get
        {
            return null == Frames ? 0 : Frames.Length;
        }
    }



    /// <summary>
    /// Points are indexed by the frame just set; frames with no entry keep their previous collider shape.
    /// </summary>
    private void ApplyNewColliosnPoints()
    {
        PolygonCollider2D polygonCollider2D = GetComponent<PolygonCollider2D>();
        if ((Points != null) && (polygonCollider2D != null) && (Points.Length > m_Frame))
        {
            polygonCollider2D.points = Points[m_Frame].Verts;
        }
    }

    public void ReplaceFrames(Sprite[] sprites)
    {
        Frames = sprites;
        // Finds the index of the still-shown sprite by name in the new array and then shows that
        // entry; for example, if its name sits at index 2 in sprites, Frames[2] is shown and the
        // collider points for frame 2 are applied.
        Frame = Frame;
    }
}
