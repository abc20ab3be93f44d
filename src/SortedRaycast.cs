using UnityEngine;

/// <summary>
/// Sits on an input camera and answers which object lies under the finger (or the mouse) as that
/// camera sees it. SortedRaycastManager asks the raycasters in order of their z.
/// Expects: a Camera on the same object; its cullingMask gives the layers that can be hit.
/// </summary>
public class SortedRaycast : MonoBehaviour
{
	Camera m_Camera;
	SortedRaycastManager m_Manager;

	void OnEnable()
	{
		m_Manager = Singleton<SortedRaycastManager>.Instance;
		if (m_Manager != null)
		{
			m_Manager.Add(this);
		}
	}

	void OnDisable()
	{
		// Only the manager this registered with: asking for the instance here could create a new
		// one while the scene is being torn down.
		if (m_Manager != null)
		{
			m_Manager.Remove(this);
		}
		m_Manager = null;
	}

	/// <summary>
	/// The object hit at the touch (else mouse) point: among the colliders under it, the one whose
	/// RaycastMonoBehavior has the highest GetRaycastPriority() (0 without one), the nearest to the
	/// camera on a tie; null when nothing is hit.
	/// </summary>
	public GameObject Raycast()
	{
		if (m_Camera == null)
		{
			m_Camera = GetComponent<Camera>();
		}
		if (m_Camera == null || !m_Camera.enabled)
		{
			return null;
		}

		Vector3 screen = Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
		Vector3 world = m_Camera.ScreenToWorldPoint(screen);
		Collider2D[] hits = Physics2D.OverlapPointAll(new Vector2(world.x, world.y), m_Camera.cullingMask);

		GameObject best = null;
		int bestPriority = 0;
		float bestZ = 0f;
		foreach (Collider2D hit in hits)
		{
			GameObject go = hit.gameObject;
			RaycastMonoBehavior rmb = go.GetComponent<RaycastMonoBehavior>();
			int priority = rmb != null ? rmb.GetRaycastPriority() : 0;
			float z = go.transform.position.z;
			if (best == null || priority > bestPriority || (priority == bestPriority && z < bestZ))
			{
				best = go;
				bestPriority = priority;
				bestZ = z;
			}
		}
		return best;
	}
}
