/*
 * Animates a pooled tank's tracks and wheels from the tank's own movement. Each frame, Update
 * samples two points offset sideways by m_halfWidth and measures their displacement along the
 * tank's forward axis. It scrolls each track texture's V offset by that distance divided by
 * m_metresPerVWrap. It then spins every wheel by the arc travelled on the side facing the camera.
 * OnAllocFromPool resets the scroll and sets the first-frame flag, so a freshly placed tank
 * records no movement.
 */
using UnityEngine;
using System.Collections.Generic;


[System.Serializable]
public class TankTrackWheel
{
    public Transform        m_transform;
    public float            m_radius;
};

public class TankTracks : PTPoolable
{
	public Renderer				m_leftTrack;
	public Renderer				m_rightTrack;
	public List<TankTrackWheel>	m_wheels;
	private float				m_leftTrackScroll;
	private float				m_rightTrackScroll;
	/// <summary>
	/// Sideways distance from the tank origin to each track's sample point.
	/// </summary>
	public float				m_halfWidth = 3.0f;
	public float				m_metresPerVWrap = 8.0f;
	private Vector3				m_leftTrackingPos;
	private Vector3				m_rightTrackingPos;
	private bool				m_firstTime;
	
	
    public override void OnAllocFromPool()
    {
		m_leftTrackScroll = 0f;
		m_rightTrackScroll = 0f;
		m_firstTime = true;
    }
	
	private void Update()
	{
		// First, find our new tracking positions
		Vector3 oldPosLeft = m_leftTrackingPos;
		Vector3 oldPosRight = m_rightTrackingPos;
		UpdateTrackingPositions();
		
		// On the first frame there are no previous positions, so take the current ones
		// as the previous ones to produce no movement
		if (m_firstTime)
		{
			oldPosLeft = m_leftTrackingPos;
			oldPosRight = m_rightTrackingPos;
			m_firstTime = false;
		}
		
		Vector3 leftPos = m_leftTrackingPos - oldPosLeft;
		Vector3 rightPos = m_leftTrackingPos - oldPosRight;
		
		float leftDot = Vector3.Dot(leftPos, transform.forward);
		float rightDot = Vector3.Dot(rightPos, transform.forward);
		
		// For example, moving 2 m forward with 8 m per wrap adds 0.25 to the offset.
		m_leftTrackScroll += leftDot / m_metresPerVWrap;
		m_rightTrackScroll += rightDot / m_metresPerVWrap;
		
		// Wrapping keeps each offset within roughly -1 to 1 instead of growing without bound.
		if (m_rightTrackScroll > 1.0f)
		{
			m_rightTrackScroll -= 1.0f;
		}
		if (m_leftTrackScroll > 1.0f)
		{
			m_leftTrackScroll -= 1.0f;
		}
		if (m_rightTrackScroll < -1.0f)
		{
			m_rightTrackScroll += 1.0f;
		}
		if (m_leftTrackScroll < -1.0f)
		{
			m_leftTrackScroll += 1.0f;
		}
		m_leftTrack.material.mainTextureOffset = new Vector2(0.0f, m_leftTrackScroll);
		m_rightTrack.material.mainTextureOffset = new Vector2(0f, m_rightTrackScroll);
		
		Vector3 wheelRot;
		wheelRot.y = 0f;
		wheelRot.z = 0f;
		
		Vector3 cameraPos = Game.GetInstance().GetCameraManager().GetMainCamera().transform.position;
		float dotLeft = Vector3.Dot(transform.right, cameraPos - transform.position);
		// A camera on the +right side uses the right-side displacement; otherwise the left is
		// used.
		float dot = dotLeft > 0.0f ? rightDot : leftDot;
		
		for (int i = 0; i < m_wheels.Count; ++i)
		{
			TankTrackWheel wheel = m_wheels[i];
			// Distance over circumference, in degrees: with radius 0.5 the circumference is about
			// 3.14 m, so 1.57 m gives 180 degrees.
			wheelRot.x = (dot / (wheel.m_radius * 2f * Mathf.PI)) * 360.0f;
			wheel.m_transform.Rotate(wheelRot);
		}
	}
	
	private void UpdateTrackingPositions()
	{
		// Assuming the origin is at the center of the tank..
		m_leftTrackingPos = transform.position + transform.right * -m_halfWidth;
		m_rightTrackingPos = transform.position + transform.right * m_halfWidth;
	}
}
