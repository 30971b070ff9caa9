// Stand-in for the TouchKit gesture plug-in's touch; none ever arrives here.
using UnityEngine;

public class TKTouch
{
	public Vector2 position;
	public TouchPhase phase;

	public bool isReleased()
	{
		return phase == TouchPhase.Ended;
	}
}
