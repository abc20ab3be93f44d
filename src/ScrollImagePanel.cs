/*
 * Runs an image carousel. A pivot image is tweened one image width at a time, bouncing between the
 * first and last slot, while the dots in m_SlotButtons show the current index through their
 * FrameAssist frame. Update switches images automatically only while no drag is active. A press
 * makes the pivot follow the pointer within fixed limits. 0.2 seconds after release, the pivot
 * snaps to the nearest slot and automatic switching resumes.
 */
using System.Collections;
using System;
using UnityEngine;

public class ScrollImagePanel : MonoBehaviour
{
	public Transform[] m_Images;
	public Transform[] m_SlotButtons;

	private enum SwitchDirection 
	{ 
		LEFT = 0,
		RIGHT
	};

	private SwitchDirection m_StartingDirection = SwitchDirection.LEFT;
	private SwitchDirection m_CurrentDirection = SwitchDirection.LEFT;
	private Transform m_PivotImage = null;
	private float m_ImageOffset = 0.0f;
	public float m_SwitchDelay;
	public float m_SwitchSpeed;
	private int m_Index = 0;
	private float m_Timer = 0.0f;
	private bool m_IsUserScrolling = false;
	private float m_LeftMin = 0.0f;
	private float m_RightMax = 0.0f;

	private Vector3 m_ResetCamera;
	public float m_DragSpeed = 6f;
	public float m_CenterSpeed = 6f;
	private Vector3 m_Origin;
	private Vector3 m_Diference;

	void Awake()
	{
		m_StartingDirection = SwitchDirection.LEFT;
		m_IsUserScrolling = false;
		// All steps use the first image's rendered width; m_LeftMin is where the last image is
		// centred, e.g. four images 2 wide give -6.
		m_ImageOffset = m_Images[0].renderer.bounds.size.x;
		m_PivotImage = m_Images[0].transform;
		m_LeftMin = -1 * (m_Images.Length-1) * m_ImageOffset;
		m_RightMax = 5;

		// fix child positioning
		foreach (Transform trans in GetComponentsInChildren<Transform> ())
		{
			// Each child whose name contains "image" is placed one image width right of its
			// parent, and image1 at its parent's origin.
			if (trans.name.Contains ("image"))
			{
				if (trans.name != "image1")
				{
					trans.transform.localPosition = new Vector3 (m_ImageOffset, 0, 0);
				}
				else 
				{
					trans.transform.localPosition = new Vector3 (0, 0, 0);
				}
			}
		}
	}

	void Start()
	{
		SetupSlotButtons();
		m_Index = 0;
	}


	void Update()
	{
		if(!m_IsUserScrolling)
			AutoSwitchImages();
	}

	void AutoSwitchImages()
	{
		m_Timer += Time.deltaTime;
		if(m_Timer >= m_SwitchDelay)
		{	
			if (m_CurrentDirection == SwitchDirection.LEFT)
			{
				OnSlotButton(++m_Index);
			}
			else 
			{
				OnSlotButton(--m_Index);
			}
		}
	}
	
	void SetupSlotButtons()
	{
		foreach (Transform trans in GetComponentsInChildren<Transform> ())
		{
			if (trans.name.Contains ("dot"))
			{
				// Only dot0 is lit here; other dots keep their frames.
				if (trans.name == "dot0")
				{
					trans.GetComponent<FrameAssist>().Frame = 1;
				}
			}
		}
	}

	void SetAllSlotButtonsOff()
	{
		for(int i = 0; i < m_SlotButtons.Length; i++)
		{
			m_SlotButtons[i].GetComponent<FrameAssist>().Frame = 0;
		}
	}

	/// <summary>
	/// Bounces at the ends: with four dots, index 4 while moving left becomes 2 and turns right,
	/// and index -1 while moving right becomes 1 and turns left. It then lights that dot, resets
	/// the timer and tweens one step.
	/// </summary>
	void OnSlotButton(int idx)
	{
		SetAllSlotButtonsOff();

		if (idx >= m_SlotButtons.Length && m_CurrentDirection == m_StartingDirection)
		{
			idx = m_SlotButtons.Length -2;
			m_CurrentDirection = SwitchDirection.RIGHT;
		}
		else if (idx < 0 && m_CurrentDirection != m_StartingDirection)
		{
			idx = 1;
			m_CurrentDirection = SwitchDirection.LEFT;
		}

		SetActiveSlotButton(idx);
		m_Index = idx;
		m_Timer = 0;
		SwitchImage();
	}

	void SetActiveSlotButton(int id)
	{
		m_SlotButtons[id].GetComponent<FrameAssist>().Frame = 1;
	}

	void  SwitchImage()
	{
		// Stopping the running tween first keeps two moves from acting on the pivot at once.
		iTween.Stop(m_PivotImage.gameObject);
		// we will move image in opposite direction 
		// using localPosition for every child is simply plain easier than messing around 
		// with complicated indexes and stuff
		Hashtable hash = new Hashtable();
		if (m_CurrentDirection == SwitchDirection.LEFT) 
		{
			hash = iTween.Hash("time", m_SwitchSpeed, "position", new Vector3(m_PivotImage.transform.localPosition.x - m_ImageOffset, 0, 0), "islocal", true, "easetype", iTween.EaseType.linear);
		}
		else if (m_CurrentDirection == SwitchDirection.RIGHT)
		{
			hash = iTween.Hash("time", m_SwitchSpeed, "position", new Vector3(m_PivotImage.transform.localPosition.x + m_ImageOffset, 0, 0), "islocal", true, "easetype", iTween.EaseType.linear);
		}
		
		iTween.MoveTo(m_PivotImage.gameObject, hash);
	}
	
	void LateUpdate()
	{
		if(m_IsUserScrolling)
		{
			// The target is the press point minus the pointer's offset from the pivot, clamped to
			// m_LeftMin..m_RightMax. The pivot eases toward that x by m_DragSpeed times the frame
			// time, and targets within 5 units are ignored.
			m_Diference = Camera.main.ScreenToWorldPoint(Input.mousePosition) - m_PivotImage.transform.localPosition;
			Vector3 position = m_Origin - m_Diference;
			if (position.x < m_LeftMin)
			{
				position = new Vector3(m_LeftMin, 0, 0);
			}
			if (position.x > m_RightMax)
			{
				position = new Vector3(m_RightMax, 0, 0);
			}

			// Fix flickering and disappearing after first drag
			float dis = Vector3.Distance(m_PivotImage.transform.localPosition, new Vector3(position.x, 0, 0));
			if (dis <= 5)
			{
				return;
			}

			m_PivotImage.transform.localPosition = Vector3.Lerp(m_PivotImage.transform.localPosition, new Vector3(position.x, 0, 0), m_DragSpeed * Time.deltaTime);
		}
	}
	
	public void OnMouseUp()
	{
		// Stopping is delayed 0.2 seconds; a press inside that window cancels it, so no centring
		// happens.
		Invoke("StopDrag", 0.2f);
	}

	public void OnSortedMouseDown()
	{
		if (IsInvoking ())
		{
			// The pending stop is dropped, and the drag goes on from this press.
			CancelInvoke ();
			m_IsUserScrolling = false;
		}

		if(!m_IsUserScrolling)
		{				
			m_IsUserScrolling = true;
			m_Origin = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
	}

	void StopDrag()
	{
		m_IsUserScrolling = false;
		CenterImage();
	}

	void CenterImage()
	{
		// Rounds to the nearest slot. With width 2, x = -3.5 gives -4.5 / 2 = -2.25, ceiling -2,
		// index 2, and the pivot tweens to -4 over 1 / m_CenterSpeed seconds.
		float actualX = m_PivotImage.transform.localPosition.x;
		actualX -= m_ImageOffset / 2;
		float total = -1 * (float)Math.Ceiling((actualX / m_ImageOffset));
		// A drag that leaves the pivot right of the first image (up to m_RightMax) gives slot 0.
		m_Index = Math.Max(0, (int)total);
		m_Timer = 0;

		// Automatic switching resumes moving left from the new index.
		m_CurrentDirection = SwitchDirection.LEFT;

		SetAllSlotButtonsOff();
		// Index comes from the drag position, which m_LeftMin holds at the last image.
		SetActiveSlotButton(m_Index);

		Hashtable hash = iTween.Hash("time", 1 / m_CenterSpeed, "position", new Vector3((-1 * m_ImageOffset) * m_Index, 0, 0), "islocal", true, "easetype", iTween.EaseType.linear);
		iTween.MoveTo(m_PivotImage.gameObject, hash);
	}
}
