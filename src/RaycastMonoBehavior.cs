using UnityEngine;

/// <summary>
/// Base of the objects that SortedRaycast hits: the sorted mouse messages and the priority that
/// decides between objects hit at the same point.
/// </summary>
public class RaycastMonoBehavior : MonoBehaviour
{
	public virtual void OnSortedMouseEnter() { }
	public virtual void OnSortedMouseExit() { }
	public virtual void OnSortedMouseOver() { }
	public virtual void OnSortedMouseDown() { }
	public virtual void OnSortedMouseUp() { }
	public virtual void OnSortedMouseUpAsButton() { }

	/// <summary>
	/// The higher value wins when several objects are hit at one point.
	/// </summary>
	public virtual int GetRaycastPriority()
	{
		return 0;
	}
}
