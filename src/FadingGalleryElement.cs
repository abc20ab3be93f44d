/*
 * Shows or hides one gallery item, either a TextMeshPro label or, when the object has none, a
 * SpriteRenderer. The item starts invisible in Awake and fades through Utils.LeanFadeTo. It can
 * also cancel any running LeanTween and jump straight to fully shown or hidden.
 */
using UnityEngine;

public class FadingGalleryElement : MonoBehaviour 
{
	private TMPro.TextMeshPro		m_TMPro;
	private SpriteRenderer			m_SpriteRenderer;
	
	void Awake()
	{
		m_TMPro = gameObject.GetComponent<TMPro.TextMeshPro>();
		
		// if there is no TMPro on this object, use SpriteRender
		if(m_TMPro == null)
		{
			m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
			m_SpriteRenderer.color = new Color(1, 1, 1, 0);
		}
		else
		{
			Utils.Hide(m_TMPro);
		}
	}
	
	public void FadeIn(float time)
	{
		Utils.LeanFadeTo(gameObject, 1, time, true, true);
	}
	
	public void FadeOut(float time)
	{
		Utils.LeanFadeTo(gameObject, 0, time, true, true);
	}
	
	public void CancelFadeAndShow()
	{
		// Cancelling first keeps a running fade from overwriting the visibility set just below.
		LeanTween.cancel(gameObject);
		
		if(m_TMPro != null)
		{
			Utils.Show(m_TMPro);
		}
		else
		{
			m_SpriteRenderer.color = new Color(1, 1, 1, 1);
		}
	}
	
	public void CancelFadeAndHide()
	{
		LeanTween.cancel(gameObject);
		
		if(m_TMPro != null)
		{
			Utils.Hide(m_TMPro);
		}
		else
		{
			m_SpriteRenderer.color = new Color(1, 1, 1, 0);
		}
	}
}
