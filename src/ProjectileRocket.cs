/*
 * Flies a rocket in a straight line at constant speed, moving its root transform, with an optional
 * delay before its particle emission starts. Each frame it raycasts from the position two frames
 * back to the next position, so consecutive ray segments overlap. Rockets fired by the player use
 * an all-hits query and keep the nearest hit. A hit applies damage and spawns an explosion, except
 * when it passes through a shield or strikes the rocket's own parent, and the rocket then goes
 * Dead and is hidden. Missing for 3 seconds, or staying off screen for over 0.2 seconds, also ends
 * the flight. A Dead rocket stays pooled-out until its shared timer passes 2 seconds.
 */
using UnityEngine;
using System.Collections;

public class ProjectileRocket : Projectile
{
	public float Speed = 10.0f;
    public ParticleSystem SmokeParticles;
    public Renderer MainRenderer;
    public Renderer[] ExtraRenderers;
	public GameObject[] Glows;
    public string TrailAudioID = string.Empty;
    public GameObject ExplosionPrefab;

	[SerializeField]
	private bool m_delayParticleEmission = false;
	[SerializeField]
	private ParticleSystem[] m_extraParticleSystems;

	private const float k_fTimeOffScreenThreshold = 0.2f;
	private const float k_fFlightTimeBeforeDespawn = 3.0f;
	private const float k_fTimeBeforeDespawn = 2.0f; // returns to pool if inactive for this amount of time after hitting any surface
	
	private enum EState
	{
		Active,
		Dead
	}
	
	private Vector3 m_vFrom;
	private Vector3 m_vAt;
	private Vector3 m_vDir;
	/// <summary>
	/// Position two frames back, used as the start of the hit ray.
	/// </summary>
	private Vector3 m_vOldPos;
	/// <summary>
	/// Position at the start of the previous frame.
	/// </summary>
	private Vector3 m_vPrevPos;

	private float m_fTimeOffScreen = 0.0f;
	private float m_fDespawnTimer = 0.0f;
	private EState m_eState;
	
	public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, 
                                FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false, float fDamageBuffFactor = 1f)
	{
		base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor);

		m_vFrom = vFrom;
		m_vDir = (vAt - vFrom).normalized;
        // Both history points begin at the launch point, so the first rays start at vFrom.
        m_vOldPos = m_vPrevPos = m_vFrom;

        transform.localPosition = vFrom;
        transform.LookAt(vAt);

		SetVisible(true);
		
		m_fTimeOffScreen = 0.0f;
		m_fDespawnTimer = 0.0f;
		m_eState = EState.Active;
		
		// The trail sound is attached to this transform with zero offset, so it follows the
		// rocket.
		PTAudio.GetInstance().Play(TrailAudioID, Vector3.zero, 1.0f, false, transform, false);
	}

	public override void OnReturnToPool()
	{
		if (null != SmokeParticles)
        {
			SmokeParticles.Stop();
			SmokeParticles.Clear();
        }
	}
	
	private void Update()
	{
        float fDeltaTime = Time.deltaTime;

		switch (m_eState)
		{
		case EState.Active:
			{
                // At Speed 10 and 60 fps a step is about 0.17 units, and the ray from the older
                // position covers about 0.33, overlapping the previous frame's segment.
                m_vOldPos = m_vPrevPos;
                m_vPrevPos = transform.position;

    			Vector3 vPos = m_vPrevPos + m_vDir * Speed * fDeltaTime;
				
				// Run raycasts against the level and see if we hit anything
				if (!CheckForHit(m_vOldPos, vPos))
				{
                    // Moved only on a miss; on a hit CheckForHit has already placed the rocket at
                    // the hit point.
                    transform.position = vPos;

					m_fDespawnTimer += fDeltaTime;
					if (MainRenderer.isVisible)
					{
						m_fTimeOffScreen = 0.0f;
					}
					else
					{
						m_fTimeOffScreen += fDeltaTime;
					}
					
					if (m_fTimeOffScreen > k_fTimeOffScreenThreshold || m_fDespawnTimer > k_fFlightTimeBeforeDespawn)
					{
						m_eState = EState.Dead;
                        SetVisible(false);
					}
				}
			}

		    break;
		
		case EState.Dead:
	        // Shares the off-screen timer, so a rocket that died after 0.2 s off screen waits
	        // roughly 1.8 s more.
	        m_fTimeOffScreen += Time.deltaTime;
	        if (m_fTimeOffScreen > k_fTimeBeforeDespawn)
	        {
                PTPoolManager.ReturnToPool(gameObject);
	        }

            break;
        default:
            break;
		}
	}
	
	/// <summary>
	/// With morePrecise set, every hit along the ray is collected and the one with the smallest
	/// distance is kept; an empty result returns false with a default hit.
	/// </summary>
	private bool Raycast(Ray r, out RaycastHit rh, float dist, int iCollisionLayers, bool morePrecise = false) {
		if (morePrecise) {
			RaycastHit[] hits = Physics.RaycastAll (r, dist, iCollisionLayers);
			float minDist = float.MaxValue;
			int minInd = -1;
			if (hits.Length == 0) {
				rh = new RaycastHit ();
				return false;
			}
			for (int i = 0; i < hits.Length; ++i) {
				if (hits[i].distance < minDist) {
					minDist = hits[i].distance;
					minInd = i;
				}
			}
			rh = hits [minInd];
			return true;
		}
		else
			return Physics.Raycast(r, out rh, dist, iCollisionLayers);
	}
	
	private bool CheckForHit(Vector3 vFrom, Vector3 vTo)
	{
        // Both ends are shifted up by the base class's vertical offset, so the ray runs above the
        // rocket's actual path.
        vFrom.y += m_yOffsetToCollision;
        vTo.y += m_yOffsetToCollision;

        Vector3 vDir = vTo - vFrom;
		Ray r = new Ray(vFrom, vDir.normalized);
        // Draws a one-unit direction ray for two seconds in the editor's scene view only.
        Debug.DrawRay(r.origin, r.direction, Color.cyan,2.0f);
		RaycastHit rcInfo;

		bool morePrecise = m_parentIsPlayer;

		if(Raycast(r, out rcInfo, vDir.magnitude, m_iCollisionLayers, morePrecise))
        {
			Vector3 vFinalPos = rcInfo.point;
			transform.position = vFinalPos;
			vTo = vFinalPos;

			AttackableObject atkObj = GetAttackable(rcInfo.collider.gameObject);

			EShieldHitResult eResult = EShieldHitResult.Impacted;
			bool bShield = false;
			bool bBlocked = true;
			m_AttackInfo.HitPos = rcInfo.point;
			m_AttackInfo.HitNormal = rcInfo.normal;
			m_AttackInfo.HitCollider = rcInfo.collider;
			m_AttackInfo.OriginPos = m_vFrom;
			
			if (null != atkObj)
			{
				bShield = atkObj.gameObject.layer == LayerHelper.GetShieldLayer();

				if (bShield)
				{
					PlayerShield shield = atkObj as PlayerShield;
					eResult = shield.TestForBlock(m_AttackInfo);
				}
			}
			
			if(eResult == EShieldHitResult.Blocked)
			{
				Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light);
			}
			else if(eResult == EShieldHitResult.PassedThrough)
			{
				// disable collision detection with the shield
				bBlocked = false;
				m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer(  ));
			}
			else if(atkObj == m_parent)
			{
				// don't allow self-collision (when teammate rocket interlocks with my body coords)
				bBlocked = false;
			}
			else
			{
				AttackableObjectManager.ApplyDamage(m_AttackInfo, atkObj);
				
				if (eResult != EShieldHitResult.PartBlocked)
				{
					GameObject prj = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
					if (prj)
					{
						if (!bShield)
						{
							vTo = SnapToTarget (vTo, atkObj, ExplosionSnapDist);
						}
							
						prj.transform.localPosition = vTo;
						prj.transform.localRotation = Quaternion.identity;
					}
				}
			}
			
			// Every result except a pass-through or a self-hit ends the flight.
			if(bBlocked)
			{
				m_eState = EState.Dead;
	            SetVisible(false);
			}
	
			return bBlocked;
		}
		return false;
	}
	
	private void SetVisible(bool bEnable)
	{
		if (bEnable)
		{
			// The delayed path leaves SmokeParticles to the coroutine instead of playing it here.
			if (m_delayParticleEmission) {
				StartCoroutine (DelayedParticleEmission(3));
			} else
			if (null != SmokeParticles) {
				SmokeParticles.Play ();
			}

			MainRenderer.enabled = true;

			for (int i = 0; i < ExtraRenderers.Length; ++i)
            {
				ExtraRenderers[i].enabled = true;
			}
			
			for (int i = 0; i < Glows.Length; ++i)
            {
				Glows[i].SetActive(true);
			}
		}
		else
		{
			// Stopping only halts new smoke; Clear is left to OnReturnToPool.
			if (null != SmokeParticles)
            {
				SmokeParticles.Stop();
			}

			MainRenderer.enabled = false;

			for (int i = 0; i < ExtraRenderers.Length; ++i)
			{
				ExtraRenderers[i].enabled = false;
			}
			for (int i = 0; i < Glows.Length; ++i)
			{
				Glows[i].SetActive(false);
			}
		}
	}

	/// <summary>
	/// Starts each system playing with emission turned off, waits the given number of frames (3
	/// from SetVisible), then activates its object and turns emission on, so particles appear only
	/// once the rocket has moved off the launch point.
	/// </summary>
	private IEnumerator DelayedParticleEmission(int frames)
	{
		if (null != SmokeParticles)
		{
			ParticleSystem.EmissionModule emission = SmokeParticles.emission;
			emission.enabled = true;
			SmokeParticles.Play();
			emission.enabled = false;
		}
		if (m_extraParticleSystems != null)
		{
			for (int a = 0; a < m_extraParticleSystems.Length; a++)
			{
				ParticleSystem.EmissionModule emission = m_extraParticleSystems[a].emission;
				emission.enabled = false;
				m_extraParticleSystems[a].Play();
				emission.enabled = false;
			}
		}

		// Each yield of null waits one frame.
		for(int i = 0; i < frames; i++) {
			yield return null;
		}

		if (null != SmokeParticles)
		{
			SmokeParticles.gameObject.SetActive(true);
			ParticleSystem.EmissionModule emission = SmokeParticles.emission;
			emission.enabled = true;
		}
		if (m_extraParticleSystems != null)
		{
			for (int a = 0; a < m_extraParticleSystems.Length; a++)
			{
				m_extraParticleSystems[a].gameObject.SetActive(true);
				ParticleSystem.EmissionModule emission = m_extraParticleSystems[a].emission;
				emission.enabled = true;
			}
		}
	}
}
