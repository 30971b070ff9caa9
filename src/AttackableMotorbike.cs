/*
 * Feeds the tilt-movement behaviour's speed, acceleration and turn into the animator every frame,
 * and hands yaw control between the fork and the turret based on speed. When the bike stops, the
 * fork's current yaw is copied into AdditionalForkRotation, fork rotation is turned off and the
 * turret tracks. When it moves slowly, the turret stops tracking and fork rotation is turned back
 * on. AdditionalForkRotation then eases back toward zero by one degree per frame.
 */
using UnityEngine;

public class AttackableMotorbike : AttackableGroundVehicle 
{
    [SerializeField]
    private BehaviourHandlerWaypointTiltMovement	m_tiltMovementBehaviour;
    [SerializeField]
    private BehaviourHandlerTurretAttack			m_turretAttackBehaviour;
    private Animator								m_animator;

    public override AttackableLockType BaseType { get { return AttackableLockType.GroundFastMover; } }

    public bool m_ForceWheelie;
    private bool m_needToDecideIfDoingWheelie = true;

    protected override void Init (bool forceReinitMaterials = false)
    {
        // Call base.
        base.Init (false);
        m_animator = GetComponent<Animator> ();
    }

	protected override void Update ()
    {
        base.Update ();
        m_animator.SetFloat ("Speed", m_tiltMovementBehaviour.BaseSpeed *
                                      m_tiltMovementBehaviour.CurrentSpeedMultiplier);
        m_animator.SetBool ("SpeedingUp", m_tiltMovementBehaviour.IsSpeedingUp());
        m_animator.SetFloat ("Direction", -m_tiltMovementBehaviour.TurnDirection);

		if (m_tiltMovementBehaviour.CurrentSpeedMultiplier == 0)
		{
            if (m_needToDecideIfDoingWheelie)
            {
                // Range over ints excludes 100, so values 0..33 give a 34% chance. The roll
                // happens on the first stop only, since nothing in this class sets the flag back
                // to true.
                int chance = UnityEngine.Random.Range (0, 100);
				
                if (chance <= 33 || m_ForceWheelie)
                    m_animator.SetBool ("Wheelie", true);
                else
                    m_animator.SetBool ("Wheelie", false);

                m_needToDecideIfDoingWheelie = false;
            }
			
            if (m_tiltMovementBehaviour.AdditionalForkRotation.y == 0 && 
                m_turretAttackBehaviour.WeaponActive && 
                m_tiltMovementBehaviour.ForkRotationEnabled)
            {
                UpdateForkLocalAngle();

                m_turretAttackBehaviour.TrackingRate = 1;
                m_tiltMovementBehaviour.ForkRotationEnabled = false;
            }
        }
        // Slow but moving: under 10 units of speed with the multiplier at least 0.6.
        if (m_tiltMovementBehaviour.CurrentSpeedMultiplier * m_tiltMovementBehaviour.BaseSpeed < 10 &&
            m_tiltMovementBehaviour.CurrentSpeedMultiplier >= .6f &&
            !m_tiltMovementBehaviour.ForkRotationEnabled
            )
        {
			m_turretAttackBehaviour.TrackingRate = 0;
			m_tiltMovementBehaviour.ForkRotationEnabled = true;
            UpdateForkLocalAngle();
		}

		// Steps one degree per frame toward zero and snaps to zero within plus or minus 2. For
		// example, 5 goes to 4, then 3, then 2, then 0.
		if (m_tiltMovementBehaviour.AdditionalForkRotation.y < -2)
			m_tiltMovementBehaviour.AdditionalForkRotation += new Vector3(0,1,0);
		else if (m_tiltMovementBehaviour.AdditionalForkRotation.y > 2)
			m_tiltMovementBehaviour.AdditionalForkRotation -= new Vector3(0,1,0);
		else
			m_tiltMovementBehaviour.AdditionalForkRotation = Vector3.zero;
	}

	/// <summary>
	/// Folds the turret's local yaw into -180..180 (350 becomes -10) and copies the whole Euler
	/// vector into AdditionalForkRotation.
	/// </summary>
	private void UpdateForkLocalAngle()
	{
		Vector3 forkLocalAngle = m_turretAttackBehaviour.YRotNode.transform.localEulerAngles;
		if (forkLocalAngle.y > 180)
			forkLocalAngle -= new Vector3(0,360,0);
		
		m_tiltMovementBehaviour.AdditionalForkRotation = forkLocalAngle;
	}
}
