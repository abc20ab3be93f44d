// Stand-in for the Unity engine's own mouse events on colliders (part of its player loop, before
// Update): the object whose collider is under the pointer when mouse button 0 goes down is sent
// OnMouseUp when the button goes up, wherever the pointer is then.
using System;

namespace UnityEngine
{
	internal static class MouseEvents
	{
		static GameObject s_Pressed;

		internal static void Step()
		{
			if (Input.GetMouseButtonDown(0)) s_Pressed = UnderPointer();
			if (Input.GetMouseButtonUp(0) && s_Pressed != null)
			{
				GameObject go = s_Pressed;
				s_Pressed = null;
				go.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			}
		}

		/// <summary>The nearest collider under the pointer, through the cameras from the top one down.</summary>
		static GameObject UnderPointer()
		{
			Camera[] cameras = Camera.allCameras;
			Array.Sort(cameras, (a, b) => b.depth.CompareTo(a.depth));
			foreach (Camera cam in cameras)
			{
				if (!cam.enabled) continue;
				Vector3 world = cam.ScreenToWorldPoint(Input.mousePosition);
				GameObject best = null;
				foreach (Collider2D c in Physics2D.OverlapPointAll(new Vector2(world.x, world.y), cam.cullingMask))
					if (best == null || c.transform.position.z < best.transform.position.z) best = c.gameObject;
				if (best != null) return best;
			}
			return null;
		}
	}
}
