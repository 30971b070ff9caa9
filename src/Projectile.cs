using UnityEngine;

/// <summary>
/// Base for pooled projectiles: Launch must run before use to fill the attack info and the
/// collision mask.
/// </summary>
public class Projectile : PTPoolable
{	
	public AttackDef AttackDef;
	public float		ExplosionSnapDist = 2.0f;

	protected AttackInfo m_AttackInfo = new AttackInfo();
	protected int m_iCollisionLayers;
	int m_iLevel = 1;
	protected Transform	m_launchTransform;
	protected float m_yOffsetToCollision = 0f;
	protected AttackableObject m_parent;
	protected bool m_parentIsPlayer;
	protected Transform m_projectileTransform;
	
	//------------------------------------------------------
	public virtual void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bModifyDamage = false, float fDamageBuffFactor = 1f)
	{
		if(null == m_projectileTransform)
		{
			m_projectileTransform = transform;
		}
		
		// Configure attack info
		m_iLevel = 1;
		if (null != parent)
		{
			m_iLevel = parent.GetLevel();
		}
		// Damage and other stats come from the attack definition at the shooter's level, with
		// level 1 used when there is no parent.
		AttackDef.GetAttackInfo(m_AttackInfo, m_iLevel);
		m_AttackInfo.NPCAttackID = iNPCAttackID;
		// The source unit is only recorded when there is a parent; without one a pooled projectile
		// keeps no source from its earlier launch.
		m_AttackInfo.SourceUnitID = (null != parent) ? parent.UnitID : string.Empty;
		m_AttackInfo.SourceFaction = sourceFaction;
		if (bModifyDamage)
		{
			float npcDamageMod = GameData.GetInstance().GetSelectedLevel().GetNPCDamage();
			// For example base 10, modifier 0.5 and level factor 2 give 10 damage.
			m_AttackInfo.Damage = m_AttackInfo.Damage * AttackDef.NPCDamageModifier * npcDamageMod;
		}

		m_parent = parent;
		m_parentIsPlayer = (parent as Player) != null;

		m_AttackInfo.Damage *= fDamageBuffFactor;

		// Collide only with enemies
		if ((null != parent && parent.IsFriendly()) || m_AttackInfo.Source == AttackSource.NPCSporebomb || m_AttackInfo.Source == AttackSource.NPCKnight)
		{
			m_iCollisionLayers = LayerHelper.GetLayerMaskForAttack(m_AttackInfo.Source);
		}
		else
		{
			m_iCollisionLayers = LayerHelper.FriendlyAndEnemyShotMask();
		}
	}

	//------------------------------------------------------
	public void SetLaunchTransform(Transform t)
	{
		m_launchTransform = t;
	}

	//------------------------------------------------------
	public static AttackableObject GetAttackable(GameObject obj)
	{
		// Walks up the hierarchy until it finds an AttackableObject, so hits on child colliders
		// count against their owner.
		AttackableObject attackable = obj.GetComponent<AttackableObject>();
		if (attackable != null)
		{
			return attackable;
		}
		else
		{
			if (obj.transform.parent != null)
			{
				return GetAttackable(obj.transform.parent.gameObject);
			}
		}
		return null;
	}

	//------------------------------------------------------
	protected Vector3 SnapToTarget(Vector3 vPos, AttackableObject target, float fSnapDist)
	{
		// Attempt to target attackable centers instead of tops
		if (target != null)
		{
			Vector3 vTargetPos = target.transform.position;
			// Aims at half the target's approximate height above its pivot, as long as that point
			// is within the snap distance.
			vTargetPos.y += target.ApproxHeight * 0.5f;
			if ((vTargetPos - vPos).magnitude < fSnapDist)
			{
				return vTargetPos;
			}
		}
		return vPos;
	}

	//------------------------------------------------------
	public virtual void OnKilled(AttackInfo atk)
	{
		
	}

	//------------------------------------------------------
	public static Vector3 GetVelocityForShot(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, float Gravity, float TargetHeightAdjust, float BaseTrajectoryHeight, float HeightScaleByRange, out float ExpectedFlightTime)
	{
		// outputs:
		// ExpectedFlightTime: seconds from origin to target, will collide at this time if targetvel is same as shooter velocity!
		// returns: velocity
		
		// Arc height is:
		// this can be negative making low arcs that hit the target before they arc up!
		// max(vAt.y - vFrom.y, BaseTrajectoryHeight + HeightScaleByRange*length(vAtDir))

		// Find height of arc from destination.heights
		Vector3 vLaunchPositionDelta = vAt-vFrom;
		// Horizontal range only; height is handled by the arc below.
		vLaunchPositionDelta.y = 0; // project to ground
		float DistanceGround = vLaunchPositionDelta.magnitude;
		vAt.y += TargetHeightAdjust;
		
		// arc from launch height
		float Delta_h = vAt.y - vFrom.y;
		
		// Peak height of projectile!  this is relative to the higher of test position and target position
		float PeakHeight = BaseTrajectoryHeight + HeightScaleByRange*DistanceGround;
		// The arc must reach at least the target height, or the descent time would be the root of
		// a negative value.
		if (Delta_h > PeakHeight ) 
		{
			PeakHeight = Delta_h;
		}
		
		// peak velocity in the y axis from ascending to zero velocity
		// these are two equations for descending (trajectory2) and ascending (trajectory1)
		// separate using the vMin (peak height) since its equal
		float Vy1 = Mathf.Sqrt(PeakHeight*2.0f*Gravity);

		float time_ascending = Vy1/Gravity;
		float time_descending = Mathf.Sqrt( (PeakHeight - Delta_h)/(0.5f*Gravity) );

		// ok so we are firing and target where they are now will slide
		// therefore we need to account for their velocity and adjust the target appropriately because
		// they will have slid over by the time we fire
		float TotalTimeToTargetGround = (time_descending + time_ascending); // this is total time to reach the target

		ExpectedFlightTime = TotalTimeToTargetGround; // returned through parameter

		// ASSUMPTION: X,Z movement is not impacted by enemy velocities because we should only be firing projectiles at enemy (hitting ourselves lags still)
		// ASSUMPTION: velocity of enemy and us is the same!
		// avaliable 3 things
		//	PeakHeight = vertical velocity^2*2*gravity
		//  DistanceGround = target.x,target.z - test.x,test.z
		//  velocities (world units/Time.seconds) V = dist/time
		// using X and Z velocity is magnitude of Vector3( dX,0,dZ) 
		// (symetric projectile path) dist = velocity * time_ascending;
		// (symetric projectile path) dist = velocity * time_descending;
		// velocity = dist/(time_descending + time_ascending)

		vLaunchPositionDelta += vTargetVel*TotalTimeToTargetGround;
		float laundchPositionDeltaMagnitude = vLaunchPositionDelta.magnitude;
		vLaunchPositionDelta.Normalize();
		// A zero flight time, from zero peak and zero height difference, would divide by zero
		// here.
		float Velocity_xz = laundchPositionDeltaMagnitude / TotalTimeToTargetGround;
		
		return new Vector3(Velocity_xz * vLaunchPositionDelta.x, Vy1, Velocity_xz * vLaunchPositionDelta.z);
	}

	public void SetCollisionYOffset(float yOffsetToCollision)
	{
		m_yOffsetToCollision = yOffsetToCollision;
	}
}
