/*
 * Scales one axis of a chosen transform between a minimum and a maximum, easing a normalised time
 * toward a target each frame. OnEnable resets the time to zero, so the transform restarts at the
 * minimum scale. Update moves the time toward m_animationTarget and passes it to
 * UpdateScaleAnimation, which other code may also call directly.
 */
using UnityEngine;

public class PhotoModeAR_PlacementReticleAnimationMarkup : MonoBehaviour 
{
	public enum ComponentToAnimate
	{
		none,
		x,
		y,
		z
	}

	[Header("Component to animate")]
	[SerializeField]
	private Transform m_animationTransform;

	[Header("Component to animate")]
	[SerializeField]
	private ComponentToAnimate m_componentToAnimate;

	[Header("Scale animation limits")]
	[SerializeField]
	private float m_minScale = 0.15f;

	[SerializeField]
	private float m_maxScale = 1f;
	
	[SerializeField]
	private float m_animationBlendSpeed = 0.2f;
	
	private float m_currentAnimationTime = 1f;
	public float m_animationTarget = 1f;

	private void OnEnable()
	{
		m_currentAnimationTime = 0f;
	}

	private void Update()
	{
		// The step is per second, so with the default speed of 0.2, going from 0 to a target of 1
		// takes five seconds.
		m_currentAnimationTime = Mathf.MoveTowards(m_currentAnimationTime , m_animationTarget , m_animationBlendSpeed * Time.deltaTime);
		UpdateScaleAnimation(m_currentAnimationTime);
	}

	public void UpdateScaleAnimationTarget(float value)
	{
		m_animationTarget = value;
	}

	public void UpdateScaleAnimation(float time)
	{
		time = Mathf.Clamp01(time);

		// This is a linear interpolation: with the defaults, a time of 0.5 gives 0.15 + 0.5 * 0.85
		// = 0.575.
		float scaleValue = m_minScale + (time * (m_maxScale - m_minScale));
		Vector3 scale = m_animationTransform.localScale;

		// Only the selected axis changes; with none, the scale is written back unchanged.
		switch(m_componentToAnimate)
		{
		case ComponentToAnimate.x:
			scale.x = scaleValue;
			break;
			
		case ComponentToAnimate.y:
			scale.y = scaleValue;
			break;

		case ComponentToAnimate.z:
			scale.z = scaleValue;
			break;
		}

		m_animationTransform.localScale = scale;
	}
}
