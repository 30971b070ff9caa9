/// <summary>
/// Fires once the player has passed control point ControlPoint of the spline with SplineID.
/// </summary>
[System.Serializable]
public class KeyEvent_PlayerReachedPoint : KeyEvent
{
	public string SplineID = string.Empty;
	public int ControlPoint = 0;

	protected override bool InternalProcess()
	{
		if (Game.GetInstance() == null || Game.GetInstance().GetPlayer() == null)
		{
			return false;
		}

		Player player = Game.GetInstance().GetPlayer();
		return player.GetSpline() != null && player.GetSpline().GetSplineID() == SplineID && player.GetFurthestSplinePointPassed() >= ControlPoint;
	}
}
