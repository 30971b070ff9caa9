/*
 * Reads pointer input from the first touch whenever a touch is present, falling back to the mouse
 * otherwise; buttons other than 0 always read the mouse.
 */
using UnityEngine;

/// <summary>
/// Pointer state for mouse and touch alike: the first touch counts as the left button.
/// </summary>
public static class PTMouse
{
	public static Vector3 Position
	{
		get
		{
			if (Input.touchCount > 0)
			{
				return Input.GetTouch(0).position;
			}
			return Input.mousePosition;
		}
	}

	public static bool GetButtonDown(int iButton)
	{
		if (iButton == 0 && Input.touchCount > 0)
		{
			return Input.GetTouch(0).phase == TouchPhase.Began;
		}
		return Input.GetMouseButtonDown(iButton);
	}

	public static bool GetButton(int iButton)
	{
		if (iButton == 0 && Input.touchCount > 0)
		{
			TouchPhase phase = Input.GetTouch(0).phase;
			// A touch in Began, Moved or Stationary counts as held, so it also holds in
			// GetButtonDown's frame.
			return phase != TouchPhase.Ended && phase != TouchPhase.Canceled;
		}
		return Input.GetMouseButton(iButton);
	}

	public static bool GetButtonUp(int iButton)
	{
		if (iButton == 0 && Input.touchCount > 0)
		{
			TouchPhase phase = Input.GetTouch(0).phase;
			// Canceled counts as a release too, so an interrupted touch still reports button up.
			return phase == TouchPhase.Ended || phase == TouchPhase.Canceled;
		}
		return Input.GetMouseButtonUp(iButton);
	}
}
