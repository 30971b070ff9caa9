/*
 * A pooled flying vehicle whose death is a small state machine run from Update. OnKilled records
 * the kill position and stops waypoint movement. It then sets up a heavy crash for four cannon and
 * launcher attack types and a light crash otherwise, or goes straight to Dead when crashing is
 * disabled. A crash moves the vehicle from the kill position to a crash point in a time equal to
 * distance over crash speed. OnCrashDead then spawns the second explosion with blast damage and
 * sets Dead, whose next Update despawns the vehicle. Init resets the state and re-enables movement
 * for pooled reuse.
 */
using UnityEngine;

public class AttackableHoverVehicle : AttackableWaypointNPC
{
	/// <summary>
	/// This is the heavy crash ray length per point of attack damage; for example, damage 50 gives
	/// a 100 unit ray.
	/// </summary>
	private const float c_HeavyCrashDistanceFactor = 2.0f;

	public GameObject 	m_FirstExplosionPrefab  = null;
	public GameObject 	m_SecondExplosionPrefab = null;

    public LayerMask    m_CollisionMask            = 0;

	public bool			m_EnableCrash			= true;
	public float		m_LightImpactCrashSpeed		= 10.0f;
	public float		m_HeavyImpactCrashSpeed		= 20.0f;

	private enum EDyingState
	{
		Not = 0,
		Crashing_LightDamage,
        Crashing_HeavyDamage,
		Dead
	}
	private EDyingState m_DyingState				= EDyingState.Not;

    [SerializeField] private float 		m_fCrashingRotationSpeed       = 15.0f;

    private float 		m_fCrashingCurrentTimer        = 0.0f;
	private bool 		m_bPlayedCrashedExplosion      = false;
	private Vector3 	m_v3KilledPosition 				= Vector3.zero;
	private Vector3 	m_v3CrashPos 					= Vector3.zero;
	/// <summary>
	/// Crash duration in seconds; when a light crash ray misses, the value it last held is used.
	/// </summary>
	private float 		m_fCrashingTotalTimer 			= 3.0f;
	private Vector3 	m_v3HeavyCrashRotAxis 			= Vector3.zero;

	#region NativeMonoBehaviourMethods

	public override AttackableLockType BaseType
	{
		get
		{
			return AttackableLockType.Flying;
		}
	}
	
	protected override void Init( bool forceReinitMaterials = false ) {

		base.Init( false );

		m_DyingState            = EDyingState.Not;
		m_bPlayedCrashedExplosion  = false;

		BehaviourHandlerBase
			waypointMovementBehavior = GetComponent <BehaviourHandlerWaypointMovement>();
		// OnKilled disables this behaviour, so a vehicle taken from the pool would stay still
		// unless it is re-enabled here.
		waypointMovementBehavior.enabled = true;
	}

	public override void 
	OnSpawn( Spawner sp )
	{
		base.OnSpawn( sp );
	}

	public override void OnReturnToPool()
	{
		base.OnReturnToPool();
	}

	protected override void Update()
	{
		base.Update();

		float dt = Time.deltaTime;

		switch( m_DyingState )
		{
		case EDyingState.Not:
			break;
		case EDyingState.Crashing_LightDamage:
			Update_LightDamage_Crashing( dt );
			break;
        case EDyingState.Crashing_HeavyDamage:
            Update_HeavyDamage_Crashing( dt );
            break;
		case EDyingState.Dead:
			Update_Dead( dt );
			break;
		}
	}

	#endregion


	public override void OnKilled( AttackInfo atk )
	{
		base.OnKilled( atk );

		m_bMarkedForDespawn		= true;

		m_v3KilledPosition 		= transform.position;
		if( m_EnableCrash )
		{
            if( this.IsHeavyDamage( atk ) )
            {
                m_DyingState     = EDyingState.Crashing_HeavyDamage;
                this.SetupHeavyCrash( atk );
            }
            else
            {
                m_DyingState     = EDyingState.Crashing_LightDamage;
                this.SetupLightCrash( atk );
            }
		}
		else
		{
			// Don't crash with no landing animation,
			// so kablam right away
			OnAirDead();
		}


		GameObject fx = PTPoolManager.AllocFromPool( m_FirstExplosionPrefab, PTPoolManager.EObjectType.FX);
		fx.transform.position = transform.position;
		Game.GetInstance().GetCameraManager().TriggerSmallShake();
		
		BehaviourHandlerBase
		waypointMovementBehavior = GetComponent <BehaviourHandlerWaypointMovement>();
		// Disabling the movement behaviour and sending a pause command stop the waypoint path, so
		// only the crash code moves the vehicle.
		waypointMovementBehavior.enabled = false;
		WaypointCommand 
		waypointCommandPause = new WaypointCommand( EWPCommand.Pause, 0.0f );
		ProcessCommand( waypointCommandPause );
	}

    bool IsHeavyDamage( AttackInfo atk )
    {
        bool bReturn = false;

        // Only these four attack types count as heavy damage; any other type gives a light crash.
        switch( atk.Type )
        {
        case AttackType.ThermalCannon:
        case AttackType.BattleCannon:
        case AttackType.RocketLauncher:
        case AttackType.MissileLauncher: 
            bReturn = true;
            break;

        default: 
            bReturn = false;
            break;
        }

        return bReturn;
    }

    void SetupLightCrash( AttackInfo atk )
    {
    	// The downward component is fixed at -50 with x and z in ±50, so the ray length (its
    	// magnitude) lies between 50 and about 86.6 units.
    	Vector3 randomDir       = new Vector3(Random.Range(-50.0f,50.0f), -50.0f, Random.Range(-50.0f,50.0f));
    	RaycastHit raycastHit;
    	if(Physics.Raycast(transform.position,randomDir,out raycastHit, randomDir.magnitude, m_CollisionMask ))
    	{
            // Example: a hit 30 units away at light crash speed 10 gives a 3 second fall.
            m_fCrashingTotalTimer = raycastHit.distance /m_LightImpactCrashSpeed;
            
    		if( raycastHit.distance < 200.0f )
    		{
    			m_v3CrashPos   		= raycastHit.point;
    			m_fCrashingCurrentTimer			= m_fCrashingTotalTimer;
    		}
            else
            {
                m_v3CrashPos   		= transform.position +  (Vector3.down * 20.0f);
                m_fCrashingCurrentTimer			= m_fCrashingTotalTimer;
            }
    	}
        else
    	{
            m_v3CrashPos   		= transform.position +  (Vector3.down * 20.0f);
            m_fCrashingCurrentTimer			= m_fCrashingTotalTimer;
    	}
    }

    void SetupHeavyCrash( AttackInfo atk )
    {
        Vector3 v3AttackOrigin = atk.OriginPos;
        // Levelling the attacker position to the kill height makes the direction purely
        // horizontal, away from the attacker, before two units of drop are added.
        v3AttackOrigin.y       = m_v3KilledPosition.y;

        Vector3 randomDir      = m_v3KilledPosition - v3AttackOrigin;
        randomDir              += Vector3.down * 2.0f;
        RaycastHit raycastHit;
        if( Physics.Raycast( transform.position, randomDir, out raycastHit, atk.Damage * c_HeavyCrashDistanceFactor, m_CollisionMask ) )
        {
            m_fCrashingTotalTimer               = raycastHit.distance / m_HeavyImpactCrashSpeed;

            if( raycastHit.distance < 200.0f )
            {
                m_v3CrashPos                    = raycastHit.point;
                m_fCrashingCurrentTimer         = m_fCrashingTotalTimer;
            }
            else
            {
				// As a fallback, the vehicle crashes straight down onto ground within 20 units, or
				// 20 units below if no ground is hit.
				float maxDistanceToGround = 20.0f;
				
				RaycastHit groundRaycastHit;
				
				if( Physics.Raycast( transform.position, Vector3.down, out groundRaycastHit, maxDistanceToGround, m_CollisionMask ) )
				{
					maxDistanceToGround = groundRaycastHit.distance;
				}
				
                m_v3CrashPos   		= transform.position +  (Vector3.down * maxDistanceToGround);
                m_fCrashingCurrentTimer	= m_fCrashingTotalTimer;
            }
        }
        else
        {
    		float maxDistanceToGround = 20.0f;
    			
    		RaycastHit groundRaycastHit;
    				
    		if( Physics.Raycast( transform.position, Vector3.down, out groundRaycastHit, maxDistanceToGround, m_CollisionMask ) )
    		{
    			maxDistanceToGround = groundRaycastHit.distance;
    		}
    				
            m_v3CrashPos   		= transform.position +  (Vector3.down * maxDistanceToGround);
            m_fCrashingCurrentTimer			= m_fCrashingTotalTimer;
        }

        // A random tilted axis, mostly upward, gives the tumbling spin of the heavy crash.
        m_v3HeavyCrashRotAxis = new Vector3( Random.Range( 0.3f, 0.5f ), Random.Range( 0.5f, 1.0f ), 0.0f );
    }

	void 
	Update_LightDamage_Crashing( float fTimeStep )
	{
		// Rotation is a fixed number of degrees per frame, not scaled by the time step.
		transform.Rotate(Vector3.up, m_fCrashingRotationSpeed);
		m_fCrashingCurrentTimer -= fTimeStep;
		// fT runs from 0 to 1 as the timer counts down; for example, a total of 3 s with 1.5 s
		// left gives 0.5, halfway to the crash point.
		float fT = 1.0f - m_fCrashingCurrentTimer/m_fCrashingTotalTimer ;
		transform.position = Vector3.Lerp( m_v3KilledPosition, m_v3CrashPos, fT);

        // The flag prevents a second explosion, and OnCrashDead also changes the state, so this
        // runs once.
        if( fT >= 1.0f && !m_bPlayedCrashedExplosion )
        {
            OnCrashDead();
        }
	}

    void 
    Update_HeavyDamage_Crashing( float fTimeStep )
    {
        transform.Rotate( m_v3HeavyCrashRotAxis, m_fCrashingRotationSpeed );
        m_fCrashingCurrentTimer -= fTimeStep;
        float fT = 1.0f - m_fCrashingCurrentTimer / m_fCrashingTotalTimer;
        transform.position = Vector3.Lerp( m_v3KilledPosition, m_v3CrashPos, fT );

        if( fT >= 1.0f && !m_bPlayedCrashedExplosion )
        {
            OnCrashDead();
        }
	}

	void 
	Update_Dead( float ft )
	{
		// Dead lasts one Update: the vehicle despawns on the first update after entering this
		// state.
		DespawnNow();
	}

	void
	OnCrashDead()
	{
		GameObject fx = PTPoolManager.AllocFromPool( m_SecondExplosionPrefab, PTPoolManager.EObjectType.FX);
		fx.transform.position = transform.position + new Vector3( 0.0f, 1.0f, 0.0f );

		// Apply blast AOE damage
		ExplosionPooled explosion = fx.GetComponent<ExplosionPooled>();
		if( null != explosion )
		{
			// The blast spans from the kill position to the crash point.
			explosion.ApplyBlastAOE( m_v3KilledPosition, m_v3CrashPos, m_iLevel );
		}
        Game.GetInstance().GetCameraManager().TriggerSmallShake();
        m_bPlayedCrashedExplosion = true;
		m_DyingState	= EDyingState.Dead;
	}

	void 
	OnAirDead()
	{
		m_DyingState = EDyingState.Dead;
	}

	protected override void HandleQuestEvent()
	{
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Kill, QuestTypeKill.EType.Vehicle, null );
	}
}
