/*
 * A pooled ground vehicle that locks as a large unit and, on spawn, moves its hierarchy onto the
 * friendly or hostile vehicle hitbox layer. OnKilled runs the base kill, then kills child body
 * parts and spawned units. It spawns a pooled explosion facing the vehicle's horizontal heading,
 * optionally a decal and blast damage, then shakes the camera and returns the vehicle to the pool.
 * Kills are reported to the quest system as vehicle kills.
 */
using UnityEngine;

[SelectionBase]
public class AttackableGroundVehicle : AttackableWaypointNPC
{
    public GameObject m_ExplosionPrefab  			= null;
    public bool m_AOEExplosionOnKilled = false;
	public float 		m_BaseSpeed  				= 4.0f;
	public float 		m_BrakingDistance  			= 4.0f;

    public string m_DeathDecal = string.Empty;

    public override AttackableLockType BaseType
    {
        get
        {
            return AttackableLockType.LargeUnit;
        }
    }
	
	protected override void Init( bool forceReinitMaterials = false ) {

		base.Init( false );
	}

	public override void 
	OnSpawn( Spawner sp )
	{
		base.OnSpawn( sp );
		if ( this.Friendly )
		{
			int friendlyVehicleLayer = LayerMask.NameToLayer( "Hitbox - FriendlyVehicle" );
			SetLayerRecursively( gameObject, friendlyVehicleLayer );
		}
		else
		{
			int vehicleLayer = LayerMask.NameToLayer( "Hitbox - Vehicle" );
			SetLayerRecursively( gameObject, vehicleLayer );
		}
	}
	


	public override void OnReturnToPool()
	{
		base.OnReturnToPool();
	}

	protected override void Update()
	{
		base.Update();
	}



	public override void OnKilled( AttackInfo atk )
	{
		base.OnKilled( atk );

		// Without the includeInactive flag this call skips inactive children, so parts already
		// hidden by deactivation are not killed again; parts hidden by zero scale are still
		// returned.
		AttackableDestructibleBodyPart[] bodyParts = GetComponentsInChildren<AttackableDestructibleBodyPart>();

		if ( bodyParts.Length > 0 )
		{
			foreach( AttackableDestructibleBodyPart part in bodyParts )
			{
				part.OnKilled( atk );
			}
		}

		BehaviourHandlerSpawnUnits spawnBehaviour = GetComponent<BehaviourHandlerSpawnUnits>();
		if ( null != spawnBehaviour )
		{
			spawnBehaviour.KillAllSpawnedUnits( AttackType.VehicleExplosion, AttackSource.Environment );
		}

        Vector3 explosionPosition = transform.position;

        Vector3 forward = transform.forward;
        // Flattening forward onto the ground plane keeps the explosion upright when the vehicle is
        // pitched, for example on a slope.
        forward.y = 0.0f;
        forward.Normalize();

        Quaternion explosionRotation = Quaternion.LookRotation( forward );

        GameObject fx = PTPoolManager.AllocFromPool( m_ExplosionPrefab, PTPoolManager.EObjectType.FX, explosionPosition, explosionRotation );

        // An empty decal name means no decal; otherwise the decal goes one unit above the vehicle,
        // with Vector3.up as its direction argument.
        if( m_DeathDecal != string.Empty )
        {
            Vector3 spawnDecalPosition = transform.position;
            spawnDecalPosition.y += 1.0f;
            DecalManager.SpawnDecal( m_DeathDecal, spawnDecalPosition, Vector3.up, 3.0f );
        }

        if ( m_AOEExplosionOnKilled )
        {
    		ExplosionPooled explosion = fx.GetComponent<ExplosionPooled>();
    		if( null != explosion )
    		{
    			explosion.ApplyBlastAOE( transform.position, transform.position, m_iLevel );
    		}
        }
		
	    Game.GetInstance().GetCameraManager().TriggerSmallShake();
		PTPoolManager.ReturnToPool( gameObject );

		m_PathTracker = null;
	}

	protected override void HandleQuestEvent()
	{
		GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.Kill, QuestTypeKill.EType.Vehicle, null );
	}
}
