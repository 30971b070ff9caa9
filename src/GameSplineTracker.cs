/*
 * Tracks a world position along a GameSpline and reports its distance along it. Init must run
 * before Update. Each Update moves the position into spline-local space and tests the segments
 * around m_iNextPoint against their end planes. If neither holds the position, it moves to the
 * nearest sampled point and tests again. The furthest point and control point reached only grow
 * until Init, and feed the end and checkpoint queries.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSplineTracker
{
	private GameSpline m_Spline;
	
	private float m_fDistance;
	private bool m_bValid;

	private int m_iFurthestPointPassed = -1;
	private int m_iFurthestControlPointPassed = -1;

	private int m_iNextPoint = -1;
	
	public void Init(GameSpline spline)
	{
		m_Spline = spline;
		m_fDistance = 0.0f;

		m_iFurthestPointPassed = -1;
		m_iFurthestControlPointPassed =0;
		// Starting at 1 makes the first check cover the segment from point 0 to point 1.
		m_iNextPoint = 1;
	}
	
	public void Update(Vector3 vPos)
	{
		if(m_Spline == null)
		{
			return;
		}
		
		GameSplinePoint[] aPoints = m_Spline.GetPoints();
		if(aPoints == null || aPoints.Length < 2)
		{
			return;
		}
		
		Vector3 vLocalPos = m_Spline.transform.InverseTransformPoint(vPos);
		
		// Check current segments
		CheckCurrentSegments(vLocalPos);
		
		// Find the next and prev ones
		if(!m_bValid)
		{
			InitNextPoint(vLocalPos);
			CheckCurrentSegments(vLocalPos);
			
			if(!m_bValid)
			{
				// No segment holds the position, so the distance snaps to the next point's; the
				// clamp covers m_iNextPoint equal to the point count.
				m_fDistance = aPoints[Mathf.Min(m_iNextPoint, aPoints.Length-1)].m_fDistance;
			}
		}

		if((m_iNextPoint-1) > m_iFurthestPointPassed)
		{
			m_iFurthestPointPassed = m_iNextPoint-1;
			// Integer division maps points back to control points; with 4 steps, point 9 gives
			// control point 2.
			m_iFurthestControlPointPassed = m_iFurthestPointPassed / m_Spline.GetNumSubdivSteps();
    	}
	}

	public int GetFurthestControlPointPassed()
	{
		return m_iFurthestControlPointPassed;
	}
	
	/// <summary>
	/// Tests, in order: the segment ending at m_iNextPoint, the one after it (a match advances
	/// m_iNextPoint), the area behind the first point, and the area past the last point, where
	/// distance extends beyond the spline length and the end is marked passed.
	/// </summary>
	private void CheckCurrentSegments(Vector3 vLocalPos)
	{
		GameSplinePoint[] aPoints = m_Spline.GetPoints();
		
		m_bValid = false;
		
		// Check the last segment again
		if(m_iNextPoint > 0 && m_iNextPoint < aPoints.Length)
		{
			CheckSegment(vLocalPos, (m_iNextPoint-1), m_iNextPoint);
            
			if(m_bValid)
			{
				return;
            }
		}
		
		// Check the segment at next point
		if(m_iNextPoint >= 0 && m_iNextPoint < (aPoints.Length-1))
		{
			CheckSegment(vLocalPos, m_iNextPoint, m_iNextPoint+1);
			
			if(m_bValid)
			{
				return;
			}
		}
        
		if(m_iNextPoint == 0)
		{
			float fD = aPoints[m_iNextPoint].DistanceFromPlane(vLocalPos);
			if(fD <= 0.0f)
			{
				m_fDistance = fD;
				m_bValid = true;
				return;
			}
		}
        
		if(m_iNextPoint >= (aPoints.Length-1))
		{
			float fD = aPoints[aPoints.Length-1].DistanceFromPlane(vLocalPos);
			if(fD >= 0.0f)
			{
				m_fDistance = aPoints[aPoints.Length-1].m_fDistance + fD;
				m_bValid = true;
				m_iFurthestPointPassed = (aPoints.Length-1);
				m_iFurthestControlPointPassed = m_iFurthestPointPassed / m_Spline.GetNumSubdivSteps();
				return;
			}
		}
	}
	
	private void CheckSegment(Vector3 vLocalPos, int iP0, int iP1)
	{
		GameSplinePoint[] aPoints = m_Spline.GetPoints();
		float fD0 = aPoints[iP0].DistanceFromPlane(vLocalPos);
		// Negated so both values are non-negative between the two planes; 1 in front of P0 and 3
		// behind P1 give weight 0.25.
		float fD1 = -aPoints[iP1].DistanceFromPlane(vLocalPos);
		
		if(fD0 >= 0.0f && fD1 >= 0.0f)
		{
			float fW = fD0 / (fD0 + fD1);
			m_fDistance = Mathf.Lerp(aPoints[iP0].m_fDistance, aPoints[iP1].m_fDistance, fW);
			m_bValid = true;
			m_iNextPoint = iP1;
		}
	}

	private void InitNextPoint(Vector3 vLocalPos)
	{
		GameSplinePoint[] aPoints = m_Spline.GetPoints();
		float fMinDistSQ = float.MaxValue;
		int iClosestIdx = 0;
		int iP = aPoints.Length;
		for(int i=0; i < iP; i++)
		{
			float fDistSQ = (aPoints[i].m_vPos - vLocalPos).sqrMagnitude;
			if(fDistSQ < fMinDistSQ)
			{
				fMinDistSQ = fDistSQ;
				iClosestIdx = i;
			}
		}
		
		if(aPoints[iClosestIdx].PassedPlane(vLocalPos))
		{
			// Already past the nearest point's plane, so the next point is the one after it; this
			// may equal the point count, which CheckCurrentSegments treats as past the end.
			m_iNextPoint = Mathf.Min(iClosestIdx + 1, aPoints.Length);
		}
		else
		{
			m_iNextPoint = iClosestIdx;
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

	public bool EndReached()
	{
		return m_iFurthestPointPassed >= m_Spline.GetPoints().Length-1;
	}

	public bool PassedLastCheckpoint()
	{
		// Only the last checkpoint counts. With no PatrolManager, it is the highest-index control
		// point with a LevelAction_Checkpoint, passed once a later control point is reached.
		if (PatrolManager.GetInstance() == null)
		{
			// Singleplayer behaviour
			List<GameSplineControlPoint> controlPoints = m_Spline.GetControlPoints();
			for (int i = controlPoints.Count - 1; i >= 0; i--)
			{
				List<LevelAction> levelActions = controlPoints[i].GetLevelActions();
				foreach (LevelAction levelAction in levelActions)
				{
					if (levelAction is LevelAction_Checkpoint)
					{
						return (GetFurthestControlPointPassed() > i);
					}
				}
			}

			return false;
		}
		else
		{
			// Multiplayer behaviour
			List<GameSpline> multiplayerSplines = PatrolManager.GetInstance().GetAllGameSplines();
			for (int multiplayerSplinesIndex = multiplayerSplines.Count - 1; multiplayerSplinesIndex >= 0; multiplayerSplinesIndex--)
			{
				List<GameSplineControlPoint> controlPoints = multiplayerSplines[multiplayerSplinesIndex].GetControlPoints();
				for (int controlPointIndex = controlPoints.Count - 1; controlPointIndex >= 0; controlPointIndex--)
				{
					List<LevelAction> levelActions = controlPoints[controlPointIndex].GetLevelActions();
					for (int levelActionIndex = 0; levelActionIndex < levelActions.Count; levelActionIndex++)
					{
						if (levelActions[levelActionIndex] is LevelAction_Checkpoint)
						{
							// Is this the last checkpoint reached?
							int cpIndex = controlPointIndex;

							// get current spline index
							int splineIndex = 0;
							for (int i = 0; i < multiplayerSplines.Count; i++)
							{
								if (multiplayerSplines[i] == m_Spline)
								{
									splineIndex = i;
									break;
								}
							}

							// Splines are scanned from the end of the list, so the first
							// checkpoint found is the last overall. A later spline has passed it;
							// the same spline must reach its control point. A spline not in the
							// list keeps splineIndex 0.
							if (splineIndex > multiplayerSplinesIndex ||
								(splineIndex == multiplayerSplinesIndex && GetFurthestControlPointPassed() >= cpIndex))
							{
								return true;
							}
							
							return false;
						}
					}
				}
			}

			return false;
		}
	}
}
