/*
 * Sampled spline points hold a local position, direction, cumulative distance and an owning
 * control point index (-1 by default). They test a position against the plane through the point
 * facing its direction. Control points add level actions, a target player speed, a direction flip
 * flag and a key event responder; the action list and responder are created on first access.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameSplinePoint
{
	[SerializeField]
	public Vector3 m_vPos;
	[SerializeField]
	public Vector3 m_vDir;
	[SerializeField]
	public float m_fDistance;
	[SerializeField]
	public int m_iControlPoint;
	
	public GameSplinePoint(Vector3 vPos)
	{
		m_vPos = vPos;
		m_iControlPoint = -1;
	}
	
	/// <summary>
	/// Signed distance: positive in front of the point along m_vDir, negative behind it.
	/// </summary>
	public float DistanceFromPlane(Vector3 vLocalPos)
	{
		return new Plane(m_vDir, m_vPos).GetDistanceToPoint(vLocalPos);
	}
	
	public bool PassedPlane(Vector3 vLocalPos)
	{
		return new Plane(m_vDir, m_vPos).GetDistanceToPoint(vLocalPos) > 0.0f;
	}
}

[System.Serializable]
public class GameSplineControlPoint:GameSplinePoint
{
    [SerializeField]
    private LevelActionList m_LevelActionList;

	[SerializeField]
	private EPlayerMovementSpeed m_TargetSpeed = EPlayerMovementSpeed.Walk;
	[SerializeField]
	private bool m_FlipDirection;

	[SerializeField]
	private KeyEventResponder m_KeyEventResponder;

	public GameSplineControlPoint(Vector3 vPos) : base(vPos)
	{
		
	}

    public List<LevelAction> GetLevelActions()
    {
        if (m_LevelActionList == null)
        {
            m_LevelActionList = new LevelActionList();
        }
        return m_LevelActionList.GetLevelActions();
    }

	public EPlayerMovementSpeed GetPlayerSpeed()
	{
		return m_TargetSpeed;
	}

	public void SetPlayerSpeed(EPlayerMovementSpeed newSpeed)
	{
		m_TargetSpeed = newSpeed;
	}

	public bool GetDirectionFlipped()
	{
		return m_FlipDirection;
	}

	public void SetDirectionFlipped(bool flipped)
	{
		m_FlipDirection = flipped;
	}

	public KeyEventResponder GetKeyEventResponder()
	{
		if(m_KeyEventResponder == null)
		{
			m_KeyEventResponder = new KeyEventResponder();
		}

		return m_KeyEventResponder;
	}
}
