using UnityEngine;

/// <summary>
/// Enemy that runs along its spawner path, or toward a point ahead of the player once there is no
/// path left, and switches to Dying when its HP reaches zero.
/// </summary>
public class AttackableMeleeOpponent : AttackableObject
{
    private static Vector3	c_vDebugLineOfs						= new Vector3 (0.0f, 0.1f, 0.0f);

    private const float		c_fSteeringTargetDistFowards		= 8.0f;		// Metres, distance ahead along path to steer for.
    private const float		c_fTurnRate							= 100.0f;	// Degrees.

    private Animator		m_Animator;
    private SpawnerPathTracker	m_PathTracker;
    private enum EState
    {
        Idle,
        WaypointFollowing,
        Melee,
        Dying,
    }
    private EState			m_eState;
    public float			TargetDistanceFromPlayer = 10;

    protected override void Init (bool forceReinitMaterials = false)
    {
        // Call base.
        base.Init (false);

        // Init state.
        m_Animator = GetComponent< Animator > ();

        // Reset path tracker to indicate no current path.
        m_PathTracker = null;
    }

    public override void OnSpawn (Spawner sp)
    {
        // Call base.
        base.OnSpawn (sp);

        // Init path tracker for path, if appropriate.
        if (sp.GetWaypoints ().Count > 1)
        {
            m_PathTracker = new SpawnerPathTracker ();
            m_PathTracker.Init (m_Spawner);
        }

        // Start navigation or idling directly.
        m_eState = EState.WaypointFollowing;
    }

    public override void OnReturnToPool()
    {
        // Call base.
        base.OnReturnToPool();
    }

    void Update ()
    {
        float	fTimeStep = Time.deltaTime;

        switch (m_eState)
        {
        case EState.Idle:
            Update_Idle ();
            break;

        case EState.WaypointFollowing:
            Update_WaypointFollowing (fTimeStep);
            break;

        case EState.Melee:
            Update_Melee (fTimeStep);
            break;

        case EState.Dying:
            Update_Dying ();
            break;

        default:
            break;
        }

        // Any state can trigger the death trigger.
        if (m_eState != EState.Dying && m_fCurrentHP <= 0.0f)
        {
            // The animator speed is reset so the death animation plays at its normal rate.
            m_Animator.speed = 1;
            m_Animator.SetTrigger ("Dead");
            m_eState = EState.Dying; // Don't let another death trigger get set.
        }
    }

    private void Update_Idle ()
    {
    }

    private void Update_WaypointFollowing (float fTimeStep)
    {
        Vector3 vSteeringTarget;

        Player playerObj = Game.GetInstance().GetPlayer();
        Transform playerTransform = playerObj.GetTransform();

        // Determine next steering target.
        if (m_PathTracker == null || m_PathTracker.EndReached ())
        {
            // We have nowhere to go but ahead to be horrible to the player.
            vSteeringTarget = playerTransform.position + playerTransform.forward * TargetDistanceFromPlayer;
        }
        else
        {
            // Update steering target from current position.
            m_PathTracker.Update (transform.position);

            // Look ahead by case-determined value.
            float	fDistAlongPath = m_PathTracker.GetDistance ();
            // The target is 8 metres further along the path than the tracker's current distance,
            // at the same spawn offset.
            vSteeringTarget = m_Spawner.SampleAtDistance (fDistAlongPath + c_fSteeringTargetDistFowards, m_vSpawnOfs).vPos;
        }

        // Debug render, if appropriate.
        Debug.DrawLine (transform.position + c_vDebugLineOfs, vSteeringTarget + c_vDebugLineOfs, Color.cyan);
		
        // Steer towards target.
        SteerTowardsTarget (vSteeringTarget, fTimeStep);

        // Animate run anim.
        m_Animator.SetFloat ("WalkSpeed", 1.0f);
        // The run animation stops within TargetDistanceFromPlayer of the player. Squared values
        // avoid a square root, so 10 metres compares against 100.
        if ((playerTransform.position - transform.position).sqrMagnitude < TargetDistanceFromPlayer * TargetDistanceFromPlayer)
        {
            m_Animator.SetFloat("WalkSpeed", 0.0f);
        }
    }

    private void SteerTowardsTarget (Vector3 vTargetPos, float fTimeStep)
    {
        // Compute direction to turn to.
        Vector3	vToTarget = (vTargetPos - transform.position).normalized;

        // Check angle against max.
        float	fAngle = PTMath.XZAngleBetweenVectors (transform.forward, vToTarget);
        // Full 100 degrees a second from 45 degrees off target. At 22.5 degrees, the eased amount
        // of 0.25 gives 25 degrees a second.
        float	fTurnDir = Mathf.Clamp (-fAngle / 45.0f, -1.0f, 1.0f);

        // Apply easing (parabolic).
        float	fTurnAmt = fTurnDir * Mathf.Abs (fTurnDir);

        // Convert to angle.
        float	fAngleDelta = c_fTurnRate * fTurnAmt * fTimeStep;

        transform.Rotate (new Vector3 (0.0f, fAngleDelta, 0.0f));
    }

    private void Update_Melee (float fTimeStep)
    {
    }

    private void Update_Dying ()
    {
    }

    public void PlaySoundEvent (string clipName)
    {
        PTAudio.GetInstance ().Play (clipName, transform.position, false);
    }
}
