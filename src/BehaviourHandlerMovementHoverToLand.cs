using UnityEngine;

/// <summary>
/// Waypoint movement for a hovering unit that can be brought down: once given a distance to the
/// ground it descends by that much at LandingSpeed.
/// </summary>
public class BehaviourHandlerMovementHoverToLand : BehaviourHandlerWaypointMovement
{
	public float LandingSpeed = 5.0f;

	private float m_fDistanceToGround = 0.0f;

	public override void Init()
	{
		base.Init();

		m_fDistanceToGround = 0.0f;
	}

	public void SetDistanceToGround(float fDistance)
	{
		m_fDistanceToGround = fDistance;
	}

	protected override void Update()
	{
		base.Update();

		if (m_fDistanceToGround > 0.0f)
		{
			float fStep = Mathf.Min(m_fDistanceToGround, LandingSpeed * Time.deltaTime);
			transform.position += Vector3.down * fStep;
			m_fDistanceToGround -= fStep;
		}
	}
}
