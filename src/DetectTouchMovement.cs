using UnityEngine;

/// <summary>
/// Two-finger gestures: how far the fingers moved apart (pinch) and how far the line between them
/// turned since the last Calculate. Both read 0 unless two fingers are down and moving.
/// </summary>
public static class DetectTouchMovement
{
	/// <summary>
	/// Change in the distance between the two fingers, in pixels; positive when they spread.
	/// </summary>
	public static float pinchDistanceDelta;

	/// <summary>
	/// Change in the angle of the line between the two fingers, in degrees (-180..180);
	/// positive when it turns anticlockwise.
	/// </summary>
	public static float turnAngleDelta;

	private static bool s_hadTwoTouches;
	private static float s_lastDistance;
	private static float s_lastAngle;

	/// <summary>
	/// Call once a frame, before reading the deltas.
	/// </summary>
	public static void Calculate()
	{
		pinchDistanceDelta = 0f;
		turnAngleDelta = 0f;

		if (Input.touchCount != 2)
		{
			s_hadTwoTouches = false;
			return;
		}

		Touch touch1 = Input.GetTouch(0);
		Touch touch2 = Input.GetTouch(1);
		Vector2 between = touch2.position - touch1.position;
		float distance = between.magnitude;
		float angle = Mathf.Atan2(between.y, between.x) * Mathf.Rad2Deg;

		if (s_hadTwoTouches && (touch1.phase == TouchPhase.Moved || touch2.phase == TouchPhase.Moved))
		{
			pinchDistanceDelta = distance - s_lastDistance;
			turnAngleDelta = angle - s_lastAngle;
			// The angle wraps at +-180, so a turn across it is brought back into -180..180.
			if (turnAngleDelta > 180f)
			{
				turnAngleDelta -= 360f;
			}
			else if (turnAngleDelta < -180f)
			{
				turnAngleDelta += 360f;
			}
		}

		s_hadTwoTouches = true;
		s_lastDistance = distance;
		s_lastAngle = angle;
	}
}
