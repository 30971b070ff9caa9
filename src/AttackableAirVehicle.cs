/*
 * Drives a flying enemy that follows its spawner's spline and, once killed, crashes before
 * exploding. OnKilled spawns a first explosion and switches the state to Dead. The next Update
 * calls SetupCrash, which raycasts ahead and downward to pick a crash point and flight time, and
 * turns off waypoint movement. Update then spins the vehicle and moves it toward that point. When
 * the time runs out it spawns a second explosion that applies blast damage, then despawns.
 * OnReturnToPool turns waypoint movement back on for the next use from the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttackableAirVehicle : AttackableWaypointNPC
{
	public GameObject	m_FirstExplosionPrefab;
	public GameObject	m_SecondExplosionPrefab;
	public LayerMask	RaycastMask;
	public Turret[]		m_Turrets;
	public float		SpinSpeed = 5.0f;

	private EState		m_eState;
	private float		m_fSpin = 0.0f;

	/// <summary>
	/// CrashPos left at Vector3.zero marks that SetupCrash has not yet run for this death, and
	/// Update checks it on each Dead frame.
	/// </summary>
	private Vector3		CrashStartPos = Vector3.zero;
	private Vector3		CrashPos = Vector3.zero;

	private float		CrashTimeLeft;
	private float		CrashTotalTime;

	enum EState
	{
		Flying,
		Dead
	}

	override public AttackableLockType BaseType
	{
		get
		{
			return AttackableLockType.Flying;
		}
	}

	protected override void Init( bool forceReinitMaterials = false )
	{
		// Crash fields are cleared here because pooled instances are reused, so a respawned
		// vehicle would otherwise keep the last death's crash point and skip SetupCrash.
		base.Init( false );

		m_eState = EState.Flying;
		m_fSpin = 0.0f;

		CrashStartPos = Vector3.zero;
		CrashPos = Vector3.zero;
		CrashTimeLeft = 0;
		CrashTotalTime = 0;

		for( int a = 0; a < m_Turrets.Length; a++ )
		{
			m_Turrets[ a ].Init();
		}
	}
	
	public override void OnSpawn( Spawner sp )
	{
		base.OnSpawn( sp );
		MoveToStartOfSpline();
	}

	public override void OnReturnToPool()
	{
		base.OnReturnToPool();

		// set waypoint movement back online
		GetComponent<BehaviourHandlerWaypointMovement>().enabled = true;
	}
	
	protected override void Update()
	{
		base.Update();

		if (m_PathTracker.EndReached()) 
		{
			// At the end of the path, the furthest waypoint passed is checked for a Despawn
			// command, and the vehicle removes itself here only when none is found.
			int iWaypointId = m_PathTracker.GetFurthestWaypointPassed();
			SpawnerWaypoint waypoint = m_Spawner.GetWayPoint( iWaypointId );
            
			List< WaypointCommand > lWaypointCommands = waypoint.lWaypointCommand;
			bool bHasDomainEvent = false;
            for ( int i = 0; i < lWaypointCommands.Count; ++i )
            {
				bHasDomainEvent |= ( lWaypointCommands[ i ].eWaypointCommand == EWPCommand.Despawn );
            }
			if ( !bHasDomainEvent )
			{
				DespawnNow();
			}
		}

		if( m_eState == EState.Dead )
		{
			if( CrashPos == Vector3.zero )
			{
				SetupCrash();
			}

			// Adds 360 degrees per second to the current roll around z, so the wreck spins about
			// its flight direction while falling.
			m_fSpin = transform.eulerAngles.z + Time.deltaTime * 360;

			// With zero total time the crash point equals the current position, so the look
			// direction would be zero; the rotation is skipped in that case.
			if( CrashTotalTime > 0.0f )
			{
				transform.localRotation = Quaternion.LookRotation( ( CrashPos - transform.position ).normalized ) * 
									Quaternion.Euler( 0, 0, m_fSpin );
			}

			CrashTimeLeft -= Time.deltaTime;

			float fLerp;

			if( CrashTotalTime > 0.0f )
			{
				// Fraction of the crash flight done: with 2 s total and 0.5 s left this is 0.75.
				// Once CrashTimeLeft reaches zero it reaches 1 and the explosion branch runs, and
				// zero total time goes straight there on the first Dead frame.
				fLerp = ( CrashTotalTime - CrashTimeLeft ) / CrashTotalTime;
			}
			else
			{
				fLerp = 1.0f;
			}

			if( fLerp < 1.0f )
			{
				transform.position = Vector3.Lerp( CrashStartPos, CrashPos, 
						( CrashTotalTime - CrashTimeLeft ) / CrashTotalTime );
			}
			else
			{
				GameObject explosion = PTPoolManager.AllocFromPool( m_SecondExplosionPrefab, PTPoolManager.EObjectType.FX );
				explosion.transform.position = transform.position;
				explosion.transform.rotation = transform.rotation;

				Game.GetInstance().GetCameraManager().TriggerSmallShake();

				ExplosionPooled aoeInfo = explosion.GetComponent< ExplosionPooled >();
				if ( null != aoeInfo )
				{
					aoeInfo.ApplyBlastAOE( CrashStartPos, CrashPos, m_iLevel );
				}

				DespawnNow();
			}
		}
	}
	
	void SetupCrash()
	{
		// Aims along the nose but tilted down by a random 0.2 to 0.5 before normalising, so each
		// wreck dives at a slightly different angle.
		Vector3 vCrashDir = ( transform.forward + new Vector3( 0.0f, 
														Random.Range( -0.5f, -0.2f ), 
														0.0f ) ).normalized;

		CrashStartPos = transform.position;

		RaycastHit hitInfo;
		if( Physics.Raycast( transform.position, 
		                    vCrashDir, 
		                    out hitInfo, 
		                    5000.0f, 
		                    RaycastMask ) )
		{
			// Hitting the player or a shield explodes in place at once. Any other hit sets the
			// flight time from distance over movement speed, so 300 units at speed 60 takes 5 s.
			if( hitInfo.collider.gameObject.layer == LayerHelper.GetPlayerLayer() || 
				hitInfo.collider.gameObject.layer == LayerHelper.GetShieldLayer() )
			{
				SetupImmediateCrashExplosion();
			}
			else
			{
				CrashPos = hitInfo.point;
				CrashTimeLeft = hitInfo.distance / GetComponent<BehaviourHandlerWaypointMovement>().BaseSpeed;
				CrashTotalTime = CrashTimeLeft;
			}
		}
		else
		{
			// Nothing within 5000 units, so the wreck falls to a point 100 ahead and 50 below over
			// a fixed 5 s.
			SetupFixedCrash();
		}

		// Waypoint movement is turned off so it does not override the crash motion applied in
		// Update.
		GetComponent<BehaviourHandlerWaypointMovement>().enabled = false;
	}

	void SetupImmediateCrashExplosion()
	{
		CrashPos = CrashStartPos;
		CrashTimeLeft = 0;
		CrashTotalTime = 0;
	}
	
	void SetupFixedCrash()
	{
		CrashPos = transform.position + 
					transform.forward * 100f + 
					-transform.up * 50f;
		CrashTimeLeft = 5;
		CrashTotalTime = 5;
	}

	void MoveToStartOfSpline()
	{
		SpawnerPathSample sample = m_Spawner.SampleAtDistance( 0, 
                                                              m_vSpawnOfs );
		transform.localPosition = sample.vPos;
		transform.localRotation = Quaternion.LookRotation( sample.vDir, 
                                                          m_Spawner.transform.up ) * 
                                        Quaternion.Euler( 0, 0, 0 );
	}

	public override void	OnKilled( AttackInfo atk )
	{
		base.OnKilled( atk );

		m_bMarkedForDespawn = true;

		GameObject explosion = PTPoolManager.AllocFromPool( 
            m_FirstExplosionPrefab, 
            PTPoolManager.EObjectType.FX );
		explosion.transform.position = transform.position;
		Game.GetInstance().GetCameraManager().TriggerSmallShake();

		m_eState = EState.Dead;
	}


	protected override void	HandleQuestEvent()
	{
		//send the kill event for quest tracking
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent( 
			EQuestEvent.Kill, 
			QuestTypeKill.EType.Vehicle, 
			null );
	}
}
