/*
 * Tilts and shakes a chassis transform from the slide movement's speed and turn state. Pitch
 * follows speed and roll follows slide, both clamped and smoothed. An optional wobble scales the
 * roll, and a rumble offsets the chassis height from its rest position.
 */
using UnityEngine;

public class BehaviourHandlerChasisMovement : BehaviourHandlerBase 
{
	[SerializeField]
	private Transform		m_chasisTransform;
	[SerializeField]
	private float			m_ChasisRollMovementFactor = 2.0f;
	[SerializeField]
	private float			m_ChasisPitchMovementFactor = 1.0f;

	[SerializeField]
	private float			m_RollLimit = 8.0f;
	[SerializeField]
	private float			m_PitchLimit = 8.0f;

	[SerializeField]
	private float			m_BlendRate	= 6.0f;
	[SerializeField]
	private bool			m_RollWobble = true;
	
	private float			m_pitch = 0;
	private float			m_roll = 0;
	[SerializeField]
	private float			m_Rumble = 0.06f;
	private bool			m_initialised = false;
	
	private Vector3			m_chassisLocalPos;

	[SerializeField]
	private BehaviourHandlerWaypointSlideMovement m_movementBehaviour;

	public void Awake()
	{
		if(!m_initialised)
		{
			// The rest position is captured once, so the rumble offsets below never accumulate.
			m_chassisLocalPos = m_chasisTransform.localPosition;
			m_initialised = true;
		}
	}

	protected override void Update ()
	{
		base.Update();

		if(!float.IsNaN(m_movementBehaviour.SlideAmount))
		{
			// A speed multiplier of 0.7 gives zero pitch; with 1.2 and a factor of 1 the pitch is
			// -0.5 degrees before clamping.
			float slidePitch = -(m_movementBehaviour.CurrentSpeedMultiplier-(0.7f))*m_ChasisPitchMovementFactor;
			float slideRoll = -(m_movementBehaviour.SlideAmount * m_movementBehaviour.SlideDirection) * m_ChasisRollMovementFactor * m_movementBehaviour.CurrentSpeedMultiplier; // aircraft rolls in the opposite direction to its turn, naming is confusing :(

			slidePitch = Mathf.Clamp(slidePitch, -m_PitchLimit, m_PitchLimit);
			slideRoll = Mathf.Clamp(slideRoll, -m_RollLimit, m_RollLimit);

			// A lerp by deltaTime times BlendRate eases toward the clamped target each frame
			// rather than snapping to it.
			m_pitch = Mathf.Lerp(m_pitch, slidePitch, Time.deltaTime * m_BlendRate);
			m_roll = Mathf.Lerp(m_roll, slideRoll, Time.deltaTime * m_BlendRate);

			// Oscillates between 0 and 1 to scale the roll; when disabled, the full roll applies.
			float rollWobble = m_RollWobble ? (Mathf.Sin(Time.timeSinceLevelLoad * 12.0f) * 0.5f + 0.5f) : 1.0f;

			//set rotation
			m_chasisTransform.localRotation = Quaternion.Euler(new Vector3(m_pitch, 0, rollWobble * m_roll));

			if(m_Rumble > 0)
			{
				// A product of two sines at unrelated rates gives an irregular vertical shake
				// within plus or minus m_Rumble.
				float r = Mathf.Sin(Time.timeSinceLevelLoad * 40) *  Mathf.Sin(Time.timeSinceLevelLoad * 27);
				Vector3 wobble = Vector3.zero;
				wobble.Set(0,r * m_Rumble,0);
				m_chasisTransform.localPosition = m_chassisLocalPos + wobble;
			}
		}
	}
}
