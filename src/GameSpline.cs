/*
 * Stores a spline as authored control points plus a denser array of sampled points, each with a
 * local position, direction and cumulative distance. On Awake each instance registers itself under
 * its ID in the static SplinesList; ClearSplines drops the registry so the next Awake builds a new
 * one. Distance queries binary-search the sampled points, interpolate within a segment and convert
 * the result to world space.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSpline:MonoBehaviour
{
	static public Color k_FeintYellowCol = new Color(1.0f, 1.0f, 0.2f, 0.25f);
	
	public Color k_GizmoCol = new Color(0.8f, 0.8f, 1.0f);

	public Vector3 k_vRenderOffset = new Vector3(0.0f, 0.02f, 0.0f);
	
	public const float k_fHandleSize = 0.75f;
	
	[SerializeField]
	private List<GameSplineControlPoint> m_ControlPoints = new List<GameSplineControlPoint>();
	[SerializeField]
	private GameSplinePoint[] m_aPoints = new GameSplinePoint[0];

	[SerializeField]
	private int m_iSubdivSteps = 4;
	[SerializeField]
	private float m_fLength;
	[SerializeField]
	private bool m_bSnapToGround = true;
	[SerializeField]
	private GameSplineSmoothing m_eSmoothing;

	[SerializeField]
	private string m_sSplineID = "Main";
	
	/// <summary>
	/// Only the first spline to awake with a given ID is kept; later ones with the same ID are not
	/// added.
	/// </summary>
	static public Dictionary<string,GameSpline> SplinesList = null;
	
	void Awake()
	{
		if(null == SplinesList)
		{
			SplinesList = new Dictionary<string,GameSpline>();
		}

		if(null != SplinesList)
		{
			if(!SplinesList.ContainsKey(m_sSplineID))
			{
				SplinesList.Add(m_sSplineID, this);
			}
		}
	}
	
	static public void ClearSplines()
	{
		if( SplinesList != null )
		{
			SplinesList.Clear();
			SplinesList = null;
		}
	}

	public List<GameSplineControlPoint> GetControlPoints()
	{
		return m_ControlPoints;
	}

	public GameSplinePoint[] GetPoints()
	{
		return m_aPoints;
	}

	public int ControlPointToRealPoint(int iCP)
	{
		// Each control point spans m_iSubdivSteps sampled points: with 4 steps, control point 3
		// maps to point 12, clamped to 9 when there are only 10 points. With no points this gives
		// -1.
		int iPoint = iCP *= m_iSubdivSteps;
		if(iPoint < 0)
		{
			iPoint = 0;
				
		}
		if(iPoint >= m_aPoints.Length)
		{
			iPoint = (m_aPoints.Length - 1);
		}
		return iPoint;
	}

	public GameSplineSample SampleAtPoint(int iPoint)
	{
		GameSplineSample SS;
		SS.vPos = transform.TransformPoint(m_aPoints[iPoint].m_vPos);
		SS.vDir = transform.TransformDirection(m_aPoints[iPoint].m_vDir);
		return SS;
	}

	public GameSplineSample SampleAtDistance(float fDistance)
	{
		GameSplineSample SS;
		if(fDistance <= 0.0f)
		{
			// Before the start, fDistance is zero or negative, so the position extends backwards
			// along the first direction.
			SS.vPos = m_aPoints[0].m_vPos + m_aPoints[0].m_vDir*fDistance;
			SS.vDir = m_aPoints[0].m_vDir;
		}
		else if(fDistance >= m_fLength)
		{
			SS.vPos = m_aPoints[m_aPoints.Length-1].m_vPos + m_aPoints[m_aPoints.Length-1].m_vDir*(fDistance - m_fLength);
			SS.vDir = m_aPoints[m_aPoints.Length-1].m_vDir;
		}
		else
		{
			int iPoint = FindPointByDistance(fDistance);
			// Fraction through the segment; endpoints at 2 and 5 with fDistance 3 give 1/3.
			float fW = ((fDistance - m_aPoints[iPoint].m_fDistance) / (m_aPoints[iPoint+1].m_fDistance - m_aPoints[iPoint].m_fDistance));
			SS.vPos = Vector3.Lerp(m_aPoints[iPoint].m_vPos, m_aPoints[iPoint+1].m_vPos, fW);
			SS.vDir = Vector3.Lerp(m_aPoints[iPoint].m_vDir, m_aPoints[iPoint+1].m_vDir, fW);
		}
		
		SS.vPos = transform.TransformPoint(SS.vPos);
		SS.vDir = transform.TransformDirection(SS.vDir);
		return SS;
	}
	
	/// <summary>
	/// Binary search for i with m_fDistance[i] &lt;= fDist &lt;= m_fDistance[i+1], assuming
	/// distances rise along the array; for 0, 2, 5, 9 and fDist 3 it returns 1. Returns -1 when no
	/// segment matches.
	/// </summary>
	public int FindPointByDistance(float fDist)
	{
		int iS = 0;
		int iE = m_aPoints.Length - 2; // To prevent the 'next points must have index' going out of range
		while(iS <= iE)
		{
			int iM = (iS + iE) / 2;
			if(m_aPoints[iM].m_fDistance > fDist)
			{
				iE = iM - 1;
			}
			else if(fDist > m_aPoints[iM+1].m_fDistance)
			{
				iS = iM + 1;
			}
			else
			{
				return iM;
			}
		}
		
		return -1;
	}
	
	public float GetTotalLength()
	{
		return m_fLength;
	}

	public GameSplineControlPoint GetControlPoint(int iIdx)
	{
		if(iIdx < 0 || iIdx >= m_ControlPoints.Count)
		{
			return null;
		}
		return m_ControlPoints[iIdx];
	}

	public string GetSplineID()
	{
		return m_sSplineID;
	}

	public int GetNumSubdivSteps()
	{
		return m_iSubdivSteps;
	}
}
