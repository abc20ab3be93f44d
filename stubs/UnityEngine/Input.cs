// Stand-in for Unity's Input: the keys, mouse buttons and touches that the start program or a test
// queues, one frame at a time. A tap is one touch plus mouse button 0, as on a phone; a held finger
// touches in each frame until it is lifted; a hover is a finger resting without a press.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, BackQuote = 96, A = 97, D = 100, S = 115, W = 119, F1 = 282, F2 = 283, Mouse0 = 323 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static Queue<Action> s_Frames = new Queue<Action>();
		static List<Touch> s_Touches = new List<Touch>();
		static HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>(), s_Held = new HashSet<KeyCode>();
		static bool s_Holding;
		static bool[] s_MouseDown = new bool[3], s_MouseUp = new bool[3], s_MouseHeld = new bool[3];

		public static Vector3 mousePosition { get; private set; }
		public static string inputString { get; private set; }
		public static bool touchSupported { get { return true; } }
		public static bool mousePresent { get { return false; } }
		public static bool multiTouchEnabled = true;
		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch[] touches { get { return s_Touches.ToArray(); } }
		public static Touch GetTouch(int i) { return s_Touches[i]; }
		public static bool GetKeyDown(KeyCode k) { return s_Down.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return s_Up.Contains(k); }
		public static bool GetKey(KeyCode k) { return s_Held.Contains(k); }
		public static bool GetMouseButtonDown(int b) { return s_MouseDown[b]; }
		public static bool GetMouseButtonUp(int b) { return s_MouseUp[b]; }
		public static bool GetMouseButton(int b) { return s_MouseHeld[b]; }
		public static float GetAxis(string name) { return 0f; }
		public static void ResetInputAxes() { s_Down.Clear(); s_Up.Clear(); Array.Clear(s_MouseDown, 0, 3); Array.Clear(s_MouseUp, 0, 3); }

		/// <summary>Queues a tap at a screen point: a touch that begins in one frame and ends in the next.</summary>
		public static void QueueTap(Vector2 screen)
		{
			s_Frames.Enqueue(() => { mousePosition = screen; s_MouseDown[0] = s_MouseHeld[0] = true; s_Touches.Add(new Touch { position = screen, phase = TouchPhase.Began, tapCount = 1 }); });
			s_Frames.Enqueue(() => { mousePosition = screen; s_MouseUp[0] = true; s_MouseHeld[0] = false; s_Touches.Add(new Touch { position = screen, phase = TouchPhase.Ended, tapCount = 1 }); });
		}
		/// <summary>Queues a finger put down at a screen point and held there (a touch in each frame) until released.</summary>
		public static void QueuePress(Vector2 screen)
		{
			s_Frames.Enqueue(() => { mousePosition = screen; s_Holding = s_MouseDown[0] = s_MouseHeld[0] = true; s_Touches.Add(new Touch { position = screen, phase = TouchPhase.Began, tapCount = 1 }); });
		}
		/// <summary>Queues the held finger moved to a screen point in one frame.</summary>
		public static void QueueMove(Vector2 screen)
		{
			s_Frames.Enqueue(() => { Vector2 from = mousePosition; mousePosition = screen; s_Touches.Add(new Touch { position = screen, deltaPosition = screen - from, phase = TouchPhase.Moved, tapCount = 1 }); });
		}
		/// <summary>Queues the held finger lifted where it is.</summary>
		public static void QueueRelease()
		{
			s_Frames.Enqueue(() => { s_Holding = s_MouseHeld[0] = false; s_MouseUp[0] = true; s_Touches.Add(new Touch { position = mousePosition, phase = TouchPhase.Ended, tapCount = 1 }); });
		}
		/// <summary>Queues one frame with these touches at once (two fingers of a pinch).</summary>
		public static void QueueTouches(params Touch[] touches) { s_Frames.Enqueue(() => s_Touches.AddRange(touches)); }
		/// <summary>Queues a right-click: mouse button 1 pressed in one frame and released in the next.</summary>
		public static void QueueRightClick()
		{
			s_Frames.Enqueue(() => { s_MouseDown[1] = s_MouseHeld[1] = true; });
			s_Frames.Enqueue(() => { s_MouseUp[1] = true; s_MouseHeld[1] = false; });
		}
		/// <summary>A finger resting at a screen point (a touch with no press) from the next frame on,
		/// in every frame without another touch, until Lift.</summary>
		public static void Hover(Vector2 screen) { s_Frames.Enqueue(() => s_Hover = screen); }
		public static void Lift() { s_Hover = null; }
		static Vector2? s_Hover;
		/// <summary>Queues a key pressed in one frame and released in the next.</summary>
		public static void QueueKey(KeyCode key)
		{
			s_Frames.Enqueue(() => { s_Down.Add(key); s_Held.Add(key); });
			s_Frames.Enqueue(() => { s_Up.Add(key); s_Held.Remove(key); });
		}
		/// <summary>Queues characters typed in one frame.</summary>
		public static void QueueText(string text) { s_Frames.Enqueue(() => inputString = text); }
		public static bool HasQueuedInput { get { return s_Frames.Count > 0; } }

		internal static void BeginFrame()
		{
			if (s_Frames.Count > 0) s_Frames.Dequeue()();
			if (s_Holding && s_Touches.Count == 0) s_Touches.Add(new Touch { position = mousePosition, phase = TouchPhase.Stationary, tapCount = 1 });
			else if (s_Hover.HasValue && s_Touches.Count == 0) { mousePosition = s_Hover.Value; s_Touches.Add(new Touch { position = s_Hover.Value, phase = TouchPhase.Stationary }); }
		}
		internal static void EndFrame()
		{
			s_Touches.Clear(); s_Down.Clear(); s_Up.Clear(); inputString = "";
			Array.Clear(s_MouseDown, 0, 3); Array.Clear(s_MouseUp, 0, 3);
		}
		internal static void Reset() { EndFrame(); s_Frames.Clear(); s_Hover = null; s_Held.Clear(); s_Holding = false; Array.Clear(s_MouseHeld, 0, 3); }
	}
}
