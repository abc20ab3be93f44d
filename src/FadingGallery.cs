using UnityEngine;

/// <summary>
/// Cycles through elements: fade in, wait, fade out, then show the next, looping back to the first.
/// </summary>
public class FadingGallery : MonoBehaviour 
{
	public bool m_FirstElementVisible;
	
	public Transform[] m_FadingElements;
	public float m_FadeInTime;
	public float m_FadeOutTime;
	public float m_WaitTime;
	
	private FadingGalleryElement m_CurrentFadingElement;
	private int m_Counter;
	
	void Awake()
	{
		m_CurrentFadingElement = null;
		m_Counter = 0;
		
		if(m_FirstElementVisible && m_FadingElements.Length > 0)
		{
			// A near-zero duration makes the first element appear at once rather than fading.
			m_FadingElements[0].GetComponent<FadingGalleryElement>().FadeIn(0.0001f);
		}
	}
	
	void Start()
	{
		DisplayElement();
	}
	
	private void DisplayElement()
	{
		if(m_Counter < m_FadingElements.Length)
		{
			m_CurrentFadingElement = m_FadingElements[m_Counter].GetComponent<FadingGalleryElement>();
			
			// if this is the last element just fade it in and wait
			
			if(m_Counter == m_FadingElements.Length - 1)
			{
				m_CurrentFadingElement.FadeIn(m_FadeInTime);
				Invoke("HideElement", m_WaitTime);
			}
			else
			{
				if(!m_FirstElementVisible)
				{
					m_CurrentFadingElement.FadeIn(m_FadeInTime);
					Invoke("HideElement", m_WaitTime);
				}
				else
				{
					// The first element was already shown in Awake, so only the wait is scheduled;
					// the flag is cleared so later rounds fade it in normally.
					m_FirstElementVisible = false;
					
					Invoke("HideElement", m_WaitTime);
				}
			}
		}
	}
	
	private void HideElement()
	{
		// move to next element
		m_Counter++;
		
		// we reached the end of the queue, return back to the beginning
		if(m_Counter == m_FadingElements.Length)
			m_Counter = 0;

		m_CurrentFadingElement.FadeOut(m_FadeOutTime);
		
		// The next element starts only after the fade-out time, so two elements never fade at
		// once.
		Invoke("DisplayElement", m_FadeOutTime);
	}
}
