using UnityEngine;

// Tracks where the player is within the spawner path
public class SpawnerPathTracker
{
	/// <summary>
	/// Positions are compared in the spawner's local space, and the reported distance is
	/// interpolated from the points' m_fDistance values.
	/// </summary>
	private Spawner m_Spawner = null;
	private float m_fDistance = 0;
	private bool m_bValid = false;
	private int m_iFurthestPointPassed = -1;
    private int m_iFurthestWaypointPassed = -1;
	private int m_iNextPoint = -1;

	public SpawnerPathTracker()
	{
	}

	public void Init( Spawner sp )
	{
		m_Spawner = sp;
		m_fDistance = 0;
		m_iFurthestPointPassed = -1;
		// Starting at 1 makes the first check the segment from point 0 to point 1.
		m_iNextPoint = 1;
	}

	public void Update( Vector3 vPos )
	{
		if( m_Spawner == null )
		{
			return;
		}

		// Convert the position to local space
		SpawnerPathPoint[] aPoints = m_Spawner.GetPoints();
		// With fewer than two points there is no segment, so distance and validity keep their
		// previous values.
		if( aPoints == null || aPoints.Length < 2 )
		{
			return;
		}
		Vector3 vLocalPos = m_Spawner.transform.InverseTransformPoint(vPos);

		// The cached segments are tried first; the nearest-point search runs only when they miss.
		CheckCurrentSegments(vLocalPos);
		if( !m_bValid )
		{
			// Player is NOT within the start and end points of our current segments
			// Set which is the next point that we are approaching
			InitNextPoint(vLocalPos);

			// Check current segments again
			CheckCurrentSegments(vLocalPos);
			if( !m_bValid )
			{
				// Player is further away than our last point! Since they are not within our segments, we
				// will just kind of assume they are approaching the last point
				m_fDistance = aPoints[Mathf.Min(m_iNextPoint,aPoints.Length - 1)].m_fDistance;
			}
		}

		// This only ever grows, so stepping backwards never lowers progress. The waypoint index is
		// the point index divided by the subdivision count: with 4 steps, point 9 gives waypoint
		// 2.
		if( (m_iNextPoint - 1) > m_iFurthestPointPassed )    // -1 to close the gap delaying one point in diagonals
		{
			m_iFurthestPointPassed = m_iNextPoint - 1;
            m_iFurthestWaypointPassed = m_iFurthestPointPassed / m_Spawner.GetNumSubdivSteps();
		}
    }

    /// <summary>
    /// Returns the world position of the first waypoint, from the furthest passed one on, whose
    /// commands include commandToFind; Vector3.zero when none does.
    /// </summary>
    public Vector3 GetPositionNextWaypointWithCommand(EWPCommand commandToFind)
    {
        System.Collections.Generic.List<SpawnerWaypoint> tmpList = m_Spawner.GetWaypoints();
        for (int i = Mathf.Max(0, m_iFurthestWaypointPassed); i < tmpList.Count; i++)
        {
            System.Collections.Generic.List<WaypointCommand> tmpWaypCommList = tmpList[i].lWaypointCommand;
            for (int j = 0; j < tmpWaypCommList.Count; j++)
            {
                WaypointCommand tmpWaypCommand = tmpWaypCommList[j];
                if (tmpWaypCommand.eWaypointCommand == commandToFind)
                {
                    return m_Spawner.transform.TransformPoint(tmpList[i].m_vPos);
                }
            }
        }
        return Vector3.zero;
    }

    public int GetFurthestWaypointPassed()
    {
        return m_iFurthestWaypointPassed;
    }

	public bool EndReached()
	{
		// True once the furthest passed point is the last one, and it stays true until Init runs
		// again.
		return m_iFurthestPointPassed >= (m_Spawner.GetPoints().Length - 1);
	}

	public int GetLastPointIndex()
	{
		return m_Spawner.GetPoints().Length - 1;
	}

	/// <summary>
	/// Tries, in order: the segment ending at the next point, the segment starting at it, the area
	/// before the first plane, and the area beyond the last plane. m_bValid stays false when none
	/// match.
	/// </summary>
	private void CheckCurrentSegments( Vector3 vLocalPos )
	{
		SpawnerPathPoint[] aPoints = m_Spawner.GetPoints();
		m_bValid = false;
		// Check the previous segment
		if( m_iNextPoint > 0 && m_iNextPoint < aPoints.Length )
		{
			// Does the player keep within the bounds of this segment
			CheckSegment(vLocalPos,m_iNextPoint - 1,m_iNextPoint);
			if( m_bValid )
			{
				return;
			}
		}
		// Check the current segment
		if( m_iNextPoint >= 0 && m_iNextPoint < aPoints.Length - 1 )
		{
			// Does the player keep within the bounds of this segment
			CheckSegment(vLocalPos,m_iNextPoint,m_iNextPoint+1);
			if( m_bValid )
			{
				return;
			}
		}

		// Check the first point
		if( m_iNextPoint == 0 )
		{
			float fDist = aPoints[m_iNextPoint].DistanceFromPlane(vLocalPos);
			if( fDist <= 0 )
			{
				// This is zero or negative here, so positions before the path start report a
				// negative distance.
				m_fDistance = fDist;
				m_bValid = true;
				return;
			}
		}

		// Check the last point
		if( m_iNextPoint >= aPoints.Length - 1 )
		{
			float fDist = aPoints[aPoints.Length - 1].DistanceFromPlane(vLocalPos);
			if( fDist >= 0 )
			{
				m_fDistance = aPoints[aPoints.Length - 1].m_fDistance + fDist;
				m_bValid = true;
				// Going past the last plane counts as passing every point, which makes EndReached
				// true.
				m_iFurthestPointPassed = aPoints.Length - 1;
		        m_iFurthestWaypointPassed = m_iFurthestPointPassed / m_Spawner.GetNumSubdivSteps();
				return;
			}
		}
	}
	private void CheckSegment( Vector3 vLocalPos, int iP0, int iP1 )
	{
		SpawnerPathPoint[] aPoints = m_Spawner.GetPoints();
		float plane0 = aPoints[iP0].DistanceFromPlane(vLocalPos);
		// Negated so that both values are positive only between the two planes. Example: 3 past
		// point 0 and 1 short of point 1 gives fLerp 0.75.
		float plane1 = -aPoints[iP1].DistanceFromPlane(vLocalPos);
		if( plane0 >= 0 && plane1 >= 0 )
		{
			// Player is within this segment, so lerp from the distance on the first point to the
			// distance on the second point to see where they are
			float fLerp = plane0 / (plane0 + plane1);
			m_fDistance = Mathf.Lerp(aPoints[iP0].m_fDistance, aPoints[iP1].m_fDistance, fLerp);
			m_bValid = true;
			// Moving the next point forward here is what advances the tracker along the path.
			m_iNextPoint = iP1;
		}
	}

	private void InitNextPoint( Vector3 vLocalPos )
	{
		// We rely on this being initialized with a position close to our start position
		SpawnerPathPoint[] aPoints = m_Spawner.GetPoints();
		float fClosestDist = float.MaxValue;
		int iClosestPoint = 0;
		int iNumPoints = aPoints.Length;
		for( int i = 0; i < iNumPoints; ++i )
		{
			// Squared distance keeps the same ordering without a square root; on ties the lower
			// index wins.
			float fSqrDist = (aPoints[i].m_vPos - vLocalPos).sqrMagnitude;
			if( fSqrDist < fClosestDist )
			{
				fClosestDist = fSqrDist;
				iClosestPoint = i;
			}
		}

		// See if we are in front of the closest point
		if( aPoints[iClosestPoint].PassedPlane(vLocalPos) )
		{
			// This may equal the point count, which CheckCurrentSegments handles as being beyond
			// the last point.
			m_iNextPoint = Mathf.Min(iClosestPoint + 1,aPoints.Length);	// Don't go past the end of the list
		}
		else
		{
			m_iNextPoint = iClosestPoint;
		}
	}

	public bool IsDistanceValid()
	{
		return m_bValid;
	}

	public float GetDistance()
	{
		return m_fDistance;
	}
}
