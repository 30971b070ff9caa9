/*
 * Throws a set of child debris objects outward when allocated from the pool, dissolves them near
 * the end of their life, and resets them when returned. OnAllocFromPool builds per-element state
 * from the configured elements, recording each one's starting local transform and cached
 * components. It then gives every element that has a rigidbody a random impulse, a random spin and
 * a randomised lifetime. Update counts those lifetimes down, restarts each element's particle
 * system over the first frames, and reports activity through IsActive while any lifetime or
 * particles remain. OnReturnToPool restores the recorded transforms and makes the rigidbodies
 * kinematic again.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Inspector settings for one debris piece: its object, impulse and spin multipliers, extra upward
/// lift, and base lifetime in seconds.
/// </summary>
[System.Serializable]
public class ExplosionDebrisElement
{
	public float m_extraLift = 0;
	public GameObject m_object = null;
	public float m_forceScale = 1;
	public float m_spinScale = 1;
	public float	m_lifeTime = 3.0f;
}

/// <summary>
/// Runtime copy of an element's settings, plus its cached components, recorded starting local
/// transform and remaining time to live.
/// </summary>
public class ExplosionDebrisElementState
{
	public GameObject m_object = null;
	public float m_forceScale = 0;
	public float m_spinScale = 0;
	public float m_extraLift = 0;
	public Renderer m_renderer = null;
	public MaterialPropertyBlock m_mtlPropertyBlock = null;
	public float m_lifeTime = 0;
	public float m_timeToLive = 0;
	public Vector3 m_initialPos;
	public Quaternion m_initialRot;
	public Vector3 m_initialScale;
	public ParticleSystem m_particles;
	public Rigidbody m_rigidBody = null;
}

public class ExplosionDebris : PTPoolable
{
	public List<ExplosionDebrisElement> 		m_Debris = new List<ExplosionDebrisElement>();
	public List<ExplosionDebrisElementState> 	m_DebrisState = new List<ExplosionDebrisElementState>();
	private bool m_isInitialised = false;
	private bool m_activeElements = false;
	private int m_frameCount = 0;
	private int m_dissolveAmountPropertyId;
	/// <summary>
	/// Added to every element's launch direction before scaling. It is read in OnAllocFromPool and
	/// reset to zero on return.
	/// </summary>
	private Vector3 m_customAdditionalDebrisVelocity = Vector3.zero;
	
	public override void OnAllocFromPool()
	{
		base.OnAllocFromPool ();

		m_dissolveAmountPropertyId = Shader.PropertyToID ("_DissolveAmount");


		m_DebrisState.Clear();

		if ( !m_isInitialised )
		{
			for ( int i=0; i<m_Debris.Count;++i )
			{
				ExplosionDebrisElement debrisElement = m_Debris[i];
				if ( debrisElement.m_object != null )
				{
					ExplosionDebrisElementState newState = new ExplosionDebrisElementState();
					newState.m_object = debrisElement.m_object;
					newState.m_forceScale = debrisElement.m_forceScale;
					newState.m_spinScale = debrisElement.m_spinScale;
					newState.m_extraLift = debrisElement.m_extraLift;
					newState.m_initialPos = debrisElement.m_object.transform.localPosition;
					newState.m_initialRot = debrisElement.m_object.transform.localRotation;
					newState.m_initialScale = debrisElement.m_object.transform.localScale;
					newState.m_rigidBody = debrisElement.m_object.GetComponent<Rigidbody>();
					// The interpolation mode comes from the performance settings.
					newState.m_rigidBody.interpolation = PerformanceManager.GetPhysicsInterpolationMode();
					newState.m_particles = debrisElement.m_object.GetComponentInChildren<ParticleSystem>();
					newState.m_renderer = debrisElement.m_object.GetComponent<Renderer>();
					
					if ( null != newState.m_renderer )
					{
						// Each renderer gets its own property block, so dissolve values can differ
						// per piece without changing shared materials.
						newState.m_mtlPropertyBlock = new MaterialPropertyBlock();
						newState.m_renderer.SetPropertyBlock(newState.m_mtlPropertyBlock);
					}

					newState.m_lifeTime = debrisElement.m_lifeTime;
					debrisElement.m_object.layer = LayerHelper.GetCorpseLayer();
					m_DebrisState.Add( newState );
				}
			}
		}

		for ( int i=0; i<m_DebrisState.Count; ++i )
		{
			ExplosionDebrisElementState debrisState = m_DebrisState[i];
			
			if(debrisState.m_rigidBody)
			{
				// The launch direction is the element's local offset, turned into world space by
				// the element's own transform. Offsets shorter than 0.01 stay unnormalised, so a
				// piece near the centre gets a near-zero push apart from lift.
				Vector3 dir = debrisState.m_object.transform.localPosition;
				dir = debrisState.m_object.transform.TransformDirection( dir );
				if ( dir.magnitude >= 0.01f )
				{
					dir.Normalize();
				}
				dir.y += debrisState.m_extraLift;
				dir = dir + m_customAdditionalDebrisVelocity;
				
				debrisState.m_rigidBody.isKinematic = false;
				// Velocities are zeroed first so motion left over from a previous use does not add
				// to the new impulse.
				debrisState.m_rigidBody.velocity = Vector3.zero;
				debrisState.m_rigidBody.angularVelocity = Vector3.zero;
				// A unit direction with force scale 1 gives an impulse of 8 times a random 0.75 to
				// 1.25, that is 6 to 10.
				Vector3 force = dir * 8.0f * debrisState.m_forceScale * Random.Range (0.75f, 1.25f);
				debrisState.m_rigidBody.AddForceAtPosition (force, debrisState.m_rigidBody.transform.position, ForceMode.Impulse);

				Vector3 torque = new Vector3(
					Random.Range(-1.0f, 1.0f),
					Random.Range(-1.0f, 1.0f),
					Random.Range(-1.0f, 1.0f));

				// Torque on each axis lies within plus or minus 10 times the spin scale.
				torque = torque * debrisState.m_spinScale * 10;
				debrisState.m_rigidBody.AddTorque(torque, ForceMode.Impulse);

				// With the default 3 s lifetime this gives 2.25 to 3.75 s.
				debrisState.m_timeToLive = Random.Range (debrisState.m_lifeTime*0.75f, debrisState.m_lifeTime*1.25f);
				// A fade of 1.5 gives a dissolve amount of -0.5, so the piece starts fully
				// visible.
				SetFadeValue(debrisState.m_renderer, debrisState.m_mtlPropertyBlock, 1.5f );
			}
		}

		m_frameCount = 0;

		m_activeElements = true;
	}

	public override void OnReturnToPool()
	{
		for ( int i=0; i<m_DebrisState.Count; ++i )
		{
			ExplosionDebrisElementState debrisState = m_DebrisState[i];
			debrisState.m_object.transform.localPosition = debrisState.m_initialPos;
			debrisState.m_object.transform.localRotation = debrisState.m_initialRot;
			debrisState.m_object.transform.localScale = debrisState.m_initialScale;
			if ( debrisState.m_rigidBody )
			{
				// Made kinematic again so pieces stay at their restored positions while pooled.
				debrisState.m_rigidBody.isKinematic = true;
			}
			if ( debrisState.m_particles )
			{
				debrisState.m_particles.Clear();
				debrisState.m_particles.Stop();
			}
		}
		m_customAdditionalDebrisVelocity = Vector3.zero;
		base.OnReturnToPool ();
	}
	

	void Update()
	{
		// Recomputed every frame: any element with time left or live particles keeps the debris
		// active.
		m_activeElements = false;
		m_frameCount++;
		for ( int i=0; i<m_DebrisState.Count; ++i )
		{
			ExplosionDebrisElementState debrisState = m_DebrisState[i];
			debrisState.m_timeToLive = Mathf.Max ( 0, debrisState.m_timeToLive - Time.deltaTime );

			// Frame 1 starts the particle system on an inactive object with emission off. Frame 3
			// reactivates it and enables emission, so emission begins only on the third update
			// after allocation.
			if ( m_frameCount == 1 )
			{
				if ( debrisState.m_particles )
				{
					debrisState.m_particles.gameObject.SetActive( false );
					var emission = debrisState.m_particles.emission;
					emission.enabled = false;
					debrisState.m_particles.Play();
					emission = debrisState.m_particles.emission;
					emission.enabled = false;
				}
			}
			if ( m_frameCount == 3 )
			{
				if ( debrisState.m_particles )
				{
					debrisState.m_particles.gameObject.SetActive( true );
					var emission = debrisState.m_particles.emission;
					emission.enabled = true;
				}
			}
			if ( debrisState.m_timeToLive > 0 )
			{
				m_activeElements = true;
			}
			if ( debrisState.m_particles != null )
			{
				if ( debrisState.m_particles.particleCount > 0 )
				{
					m_activeElements = true;
				}
			}

			// The fade covers the final 1.25 s: 0.625 s left gives fade 0.5 and a dissolve amount
			// of 0.5. Emission is also switched off in this window.
			if ( debrisState.m_timeToLive < 1.25f )
			{
				if ( debrisState.m_particles != null )
				{
					var emission = debrisState.m_particles.emission;
					emission.enabled = false;
				}
				SetFadeValue(debrisState.m_renderer, debrisState.m_mtlPropertyBlock, debrisState.m_timeToLive/1.25f);
			}
		}
	}
	


	/// <summary>
	/// The dissolve amount is 1 minus fade, so fade 1 shows the piece fully and 0 dissolves it.
	/// Elements without a renderer are skipped.
	/// </summary>
	void SetFadeValue(Renderer r, MaterialPropertyBlock mpb, float fade )
	{
		if ( null != r )
		{
			mpb.SetFloat(m_dissolveAmountPropertyId, (1 - fade));
			r.SetPropertyBlock(mpb);
		}
	}

	/// <summary>
	/// True until every element's lifetime has expired and its particles are gone. The explosion
	/// effect reads this to decide whether it is still playing.
	/// </summary>
	public bool IsActive()
	{
		return m_activeElements;
	}

	public void SetCustomAdditionalVelocity( Vector3 vel )
	{
		m_customAdditionalDebrisVelocity = vel;
	}
}
