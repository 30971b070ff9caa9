/*
 * A pooled explosion effect. On allocation it triggers its volumes and trails and plays its
 * particle systems. Each frame it polls them, plus any ExplosionDebris on the same object, and
 * marks itself inactive once nothing is still playing. IsFinished reports that state, so the owner
 * can return the effect to the pool. ApplyBlastAOE separately builds attack info from the attack
 * definition and applies damage at this object's position to whatever a raycast hits.
 */
using UnityEngine;

public class CharacterEffectExplosion : CharacterEffect 
{
	[SerializeField] ParticleSystem []	m_particles = null;					// all emitters assigned to this effect.
	[SerializeField] ParticleSystem []	m_particleSubEmitters = null;		// the emitters assigned to this effect that triggering the sub-emitters.
	[SerializeField] VolumeExplosion[]	m_subVolumes = null;				// any volumes associated with this effect.
	[SerializeField] VolumeTrails[]		m_subTrails = null;					// any trails associated with this effect.
	[SerializeField] AttackDef m_AttackDef = null;							// the associated AOE effect, if any (set to None if not)
	[SerializeField] LayerMask m_iCollisionLayers = 0;
	AttackInfo m_AttackInfo = null;
	ExplosionDebris m_Debris = null;

	bool m_bActive = false;

	/// <summary>
	/// Volumes and trails are triggered before the particles start. The debris component is fetched
	/// on each allocation so Update can include it in the playing check.
	/// </summary>
	public override void OnAllocFromPool()
	{
		base.OnAllocFromPool ();
		int i;
		for ( i=0; i<m_subVolumes.Length; ++i )
		{
			m_subVolumes[i].Trigger();
		}
		for ( i=0; i<m_subTrails.Length; ++i )
		{
			m_subTrails[i].Trigger();
		}
		for ( i=0; i<m_particles.Length; ++i )
		{
			m_particles[i].Play();
		}

		m_Debris = GetComponent<ExplosionDebris>();
		m_bActive = true;
	}
	
	public override void OnReturnToPool()
	{
		base.OnReturnToPool ();
		int i;

		for ( i=0; i<m_particleSubEmitters.Length; ++i )
		{
			m_particleSubEmitters[i].Clear();
			m_particleSubEmitters[i].Stop();
		}
		for ( i=0; i<m_particles.Length; ++i )
		{
			m_particles[i].Clear();
			m_particles[i].Stop();
		}
	}

	/// <summary>
	/// m_bActive is set false only here and true only in OnAllocFromPool, so once everything stops
	/// the effect stays finished until it is reallocated. For example, one emitter still playing
	/// keeps bPlaying true even when all volumes and trails are done.
	/// </summary>
	void Update()
	{
		bool bPlaying = false;
		int i;
		
		for ( i=0; i<m_particles.Length; ++i )
		{
			bPlaying |= m_particles[i].isPlaying;
		}

		if ( m_Debris != null )
		{
			bPlaying |= m_Debris.IsActive();
		}

		bool bVolPlaying = false;
		for ( i=0; i<m_subVolumes.Length; ++i )
		{
			bVolPlaying |= m_subVolumes[i].isPlaying;
		}
		bool bTrailPlaying = false;
		for ( i=0; i<m_subTrails.Length; ++i )
		{
			bTrailPlaying |= m_subTrails[i].isPlaying;
		}

		if ( bPlaying == false && bVolPlaying == false && bTrailPlaying == false )
		{
			m_bActive = false;
		}
	}


	/// <summary>
	/// The parameter shadows the field of the same name. The definition's base values are copied
	/// into a fresh AttackInfo, then the definition adjusts it for the explosion level.
	/// </summary>
	AttackInfo GetAttackInfo( AttackDef m_AttackDef, int explosionLevel )
	{
		AttackInfo info = new AttackInfo();
		info.DamageType = m_AttackDef.DamageType;
		info.BlastRadius = m_AttackDef.BlastRadius;
		info.AoEPercentage = m_AttackDef.AoEPercentage;
		info.Damage = m_AttackDef.Damage;
		info.FalloffPercentage = m_AttackDef.FalloffPercentage;
		info.Source = m_AttackDef.Source;
		m_AttackDef.GetAttackInfo( info, explosionLevel );
		return info;
	}

	/// <summary>
	/// Does nothing without an attack definition. The ray runs from vFrom toward vTo for twice
	/// their distance, so points 3 units apart search 6 units. If nothing on the collision layers
	/// is hit, damage is applied with a null target.
	/// </summary>
	public void ApplyBlastAOE( Vector3 vFrom, Vector3 vTo, int explosionLevel=1 )
	{
		if ( null == m_AttackDef )
		{
			return;
		}
		m_AttackInfo = GetAttackInfo( m_AttackDef, explosionLevel );
		
		Vector3 v = vTo - vFrom;
		Ray r = new Ray( vFrom, v.normalized );
		
		RaycastHit hit;
		
		AttackableObject attackable = null;
		if ( Physics.Raycast( r, out hit, v.magnitude*2, m_iCollisionLayers ) )
		{
			attackable = Projectile.GetAttackable( hit.collider.gameObject );
		}
		
		// The damage position is this effect's own position with an upward normal, not the ray's
		// hit point.
		m_AttackInfo.HitPos = this.transform.position;
		m_AttackInfo.HitNormal = Vector3.up;
		
		
		AttackableObjectManager.ApplyDamage( m_AttackInfo, attackable );
	}

	public override bool IsFinished()
	{
		return m_bActive == false;
	}
}
