/*
 * Draws a dotted route between two fields from a pool of PathDot objects, then fades it out.
 * BlinkTo stops any running FadeOut, hides all dots, lays out new ones through Create and AddDot,
 * blinks them, and restarts FadeOut. m_DotIterator counts the dots placed for the current route,
 * and FadeOut fades only those. Instance keeps the first indicator created.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class PathIndicator:MonoBehaviour
{
	public float m_BlinkTime = 0.08f;
	public float m_IndicatorDistance = 30;
	public float m_WaitTime = 0.8f;
	public float m_FadeOutTime = 0.3f;
	/// <summary>
	/// Pool size built in Awake; AddDot adds more dots when a route needs them.
	/// </summary>
	public float m_StartDotsCount = 50;
	private int m_DotIterator;
	public Object m_PathDotPrefab;
	private List<PathDot> m_Dots;

	public static PathIndicator Instance = null;

	//
	// unity functions below:
	//

	void Awake()
	{
		m_DotIterator = 0;

		// A second indicator logs an error but keeps running, while Instance still points at the
		// first one.
		if(Instance == null)
		{
			Instance = this;
		}
		else
		{
			Debug.LogError("Path Indicator already created");
		}

		m_Dots = new List<PathDot>();
		for(int i = 0; i < m_StartDotsCount; i++)
		{
			GameObject go = Instantiate(m_PathDotPrefab) as GameObject;
			PathDot dot = go.GetComponent<PathDot>();
			m_Dots.Add(dot);
			dot.transform.parent = transform;
			dot.gameObject.SetActive(false);
		}
	}

	void OnDestroy()
	{
		for(int i = m_Dots.Count - 1; i >= 0; i--)
		{
			if(m_Dots[i] != null)
			{
				Destroy(m_Dots[i].gameObject);
			}
		}
	}

	//
	// calculates a path to the selected value
	//
	public void BlinkTo(Field HomeField, Field TargetField)
	{
		m_DotIterator = 0;
		// Stopping by name matches how FadeOut is started; without it, an old fade could hide the
		// new dots.
		StopCoroutine("FadeOut");
		ClearAllDots();

		Create(HomeField, TargetField);
		foreach(PathDot dot in m_Dots)
		{
			dot.WhiteBlink(m_BlinkTime);
		}

		StartCoroutine("FadeOut");
	}

	private void ClearAllDots()
	{
		foreach(PathDot dot in m_Dots)
		{
			dot.gameObject.SetActive(false);
		}
	}

	private IEnumerator FadeOut()
	{
		yield return new WaitForSeconds(m_WaitTime);
		int i;
		for(i = 0; i < m_Dots.Count; i++)
		{
			// Only dots placed for the current route are faded.
			if(i >= m_DotIterator)
			{
				break;
			}

			PathDot dot = m_Dots[i];
			dot.FadeTo(0, m_FadeOutTime);
		}

		yield return new WaitForSeconds(m_FadeOutTime);
		ClearAllDots();
	}

	//
	// implements the method of calculating new locations for dots (indicators)
	// takes two fields to calculate new locations
	//
	private void Create(Field HomeField, Field TargetField)
	{
		if(TargetField == null)
		{
			return;
		}

		int lineIndex = 0;

		PathfindingManager.Path fields = Singleton<PathfindingManager>.Instance.FindPathForIndicators(HomeField, TargetField);
		if(fields == null)
		{
			Debug.LogError("There is no path to selected object. Your fields may not be connected.");
			return;
		}

		//lets find the closest blocker path to van.
		for(int i = 0; i < fields.Count() - 1; i++)
		{
			// The last blocking field before the final one wins, so lineIndex is the highest such
			// index, or 0 if there is none.
			if(fields.ElementAt(i).isBlocking())
			{
				lineIndex = i;
			}
		}

		//create one dot dircetly next to target
		Vector3 currentPos = fields.ElementAt(lineIndex).transform.position;
		int xIterator = lineIndex;
		Field currentField = fields.ElementAt(lineIndex);
		Vector3 directionVec = Vector3.zero;
		while(true)
		{
			// Red dots walk from the blocker toward index 0 in steps of m_IndicatorDistance. A
			// field closer than 0.75 of that distance counts as reached, and the walk moves on to
			// the previous field. With a distance of 30, a field 20 away counts as reached, while
			// one 40 away gets a dot and a 30-unit step.
			if(Vector3.Distance(currentPos, currentField.transform.position) < m_IndicatorDistance * 0.75)
			{
				xIterator--;
				if(xIterator < 0)
				{
					AddDot(currentPos, false);
					break;
				}
				currentField = fields.ElementAt(xIterator);
			}
			else
			{
				AddDot(currentPos, false);
				directionVec = currentField.transform.position - currentPos;
				directionVec.Normalize();
				currentPos += directionVec * m_IndicatorDistance;
			}
		}

		//create dots in 'opposide direction', so that they don't go inside the tree.
		currentPos = fields.ElementAt(lineIndex).transform.position;
		xIterator = lineIndex;

		// When the blocker is the last field, no green dots are drawn.
		if(lineIndex + 1 >= fields.Count())
		{
			return;
		}

		currentField = fields.ElementAt(lineIndex + 1);
		directionVec = Vector3.zero;
		while(true)
		{
			// Same walk, this time toward the end of the path and placing green dots.
			if(Vector3.Distance(currentPos, currentField.transform.position) < m_IndicatorDistance * 0.75)
			{
				xIterator++;
				if(xIterator >= fields.Count())
				{
					AddDot(currentPos, true);
					break;
				}
				currentField = fields.ElementAt(xIterator);
			}
			else
			{
				AddDot(currentPos, true);
				directionVec = currentField.transform.position - currentPos;
				directionVec.Normalize();
				currentPos += directionVec * m_IndicatorDistance;
			}
		}
	}

	//
	// method of creating a new indicator to be used in the render queue
	//
	private void AddDot(Vector3 currentPos, bool green)
	{
		PathDot newPathDot;
		// Pooled dots are reused in order; any extra dot is added to the pool and kept for later
		// routes.
		if(m_DotIterator >= m_Dots.Count)
		{
			//if the buffer is full, create a new dot. (should never happen)
			newPathDot = (Instantiate(m_PathDotPrefab, currentPos, Quaternion.identity) as GameObject).GetComponent<PathDot>();
			m_Dots.Add(newPathDot);
			newPathDot.transform.parent = transform;
		}
		else
		{
			newPathDot = m_Dots[m_DotIterator];
			newPathDot.gameObject.SetActive(true);
			newPathDot.transform.position = currentPos;
		}

		if(green)
		{
			newPathDot.Green();
		}
		else
		{
			newPathDot.Red();
		}

		m_DotIterator++;
	}
}
