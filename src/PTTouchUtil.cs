using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The touches of the current frame in a simple form: finger, screen position, and whether the
/// finger went down or came up this frame.
/// </summary>
public static class PTTouchUtil
{
	public class Touch
	{
		public int iFingerID;
		public Vector3 vScreenPos;
		public bool bPressed;
		public bool bReleased;
	}

	private static List<Touch> s_touches = new List<Touch>();

	/// <summary>
	/// Reads this frame's touches from the input system.
	/// </summary>
	public static void Update()
	{
		s_touches.Clear();

		for (int i = 0; i < Input.touchCount; i++)
		{
			UnityEngine.Touch inputTouch = Input.GetTouch(i);

			Touch touch = new Touch();
			touch.iFingerID = inputTouch.fingerId;
			touch.vScreenPos = inputTouch.position;
			touch.bPressed = inputTouch.phase == TouchPhase.Began;
			touch.bReleased = inputTouch.phase == TouchPhase.Ended;
			s_touches.Add(touch);
		}
	}

	public static int GetNumTouches()
	{
		return s_touches.Count;
	}

	public static Touch GetTouch(int index)
	{
		return s_touches[index];
	}
}
