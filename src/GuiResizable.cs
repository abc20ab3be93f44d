using UnityEngine;

/// <summary>
/// A 9-slice GUI background measured in GUI units (pixels of the GUI camera): PixelSize is the
/// outer size, PixelContentSize the inner one, the difference being the borders (m_Border: left,
/// right, top, bottom). Resizing sizes the BoxCollider2D on the object to PixelSize, scales the
/// object's own sprite when the object has no children, and stretches the middle slice, a child
/// named "background", to the content width.
/// </summary>
public class GuiResizable : MonoBehaviour
{
	// Inspector values
	public Vector2 m_PixelSize = new Vector2(100f, 100f);
	public Vector4 m_Border = new Vector4(10f, 10f, 10f, 10f);

	public Vector2 PixelSize
	{
		get { return m_PixelSize; }
		set
		{
			m_PixelSize = new Vector2(Mathf.Max(value.x, 0f), Mathf.Max(value.y, 0f));
			Resize();
		}
	}

	public Vector2 PixelContentSize
	{
		get { return new Vector2(Mathf.Max(m_PixelSize.x - m_Border.x - m_Border.y, 0f), Mathf.Max(m_PixelSize.y - m_Border.z - m_Border.w, 0f)); }
		set { PixelSize = new Vector2(value.x + m_Border.x + m_Border.y, value.y + m_Border.z + m_Border.w); }
	}

	void Start()
	{
		Resize();
	}

	void Resize()
	{
		// The collider is in local units: the outer size, unless the object itself is scaled below.
		Vector2 colliderSize = m_PixelSize;

		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		if (sr != null && sr.sprite != null && transform.childCount == 0)
		{
			Rect r = sr.sprite.rect;
			if (r.width > 0f && r.height > 0f)
			{
				transform.localScale = new Vector3(m_PixelSize.x / r.width, m_PixelSize.y / r.height, transform.localScale.z);
				colliderSize = new Vector2(r.width, r.height);
			}
		}

		BoxCollider2D box = GetComponent<BoxCollider2D>();
		if (box != null)
		{
			box.size = colliderSize;
		}

		Transform middle = transform.FindChild("background");
		if (middle != null)
		{
			SpriteRenderer msr = middle.GetComponent<SpriteRenderer>();
			if (msr != null && msr.sprite != null && msr.sprite.rect.width > 0f)
			{
				middle.localScale = new Vector3(PixelContentSize.x / msr.sprite.rect.width, middle.localScale.y, middle.localScale.z);
			}
		}
	}
}
