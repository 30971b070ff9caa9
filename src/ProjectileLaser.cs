/*
 * Fires a beam from a launch point toward a target point, stretching a child object so its x scale
 * equals the beam length. It plays a sound when launched and deals damage on every frame it
 * touches something. Launch stores both end points; only a launch from the Dead state also reads
 * the base scale, makes the object visible and sets length-dependent shader values. While Active,
 * each Update raycasts the fixed segment from m_vFrom to m_vAt, cuts the beam at the first hit and
 * resolves any shield response. The beam stays active until StopFiring marks it Dead and hands it
 * back to the pool.
 */
using UnityEngine;

public class ProjectileLaser : Projectile
{
	public float Speed = 10.0f;
	public float MaxRange = 500.0f;
	public GameObject MainObject;
	public GameObject ExplosionPrefab;
    public string PTAudioID = string.Empty;
    public Renderer[] Renderers;
	public float[] DefaultFloatValues;
	public float FadeSpeed = 2.0f;

	enum EState
	{
		Active,
		Dead
	}

	private Vector3 m_vFrom;
	private Vector3 m_vAt;
	private Vector3 m_vDir;
	private Vector3 m_vPos;
	private Vector3 m_vScale;
	
	/// <summary>
	/// Replaced at each launch from Dead by MainObject's current x scale, and compared against the
	/// beam length to decide whether textures are re-tiled.
	/// </summary>
	private float m_defaultXScale = 10;
	private float m_fLen;
	private Material m_MtlInst;

	/// <summary>
	/// Starts Dead so that the first Launch runs the one-time setup below.
	/// </summary>
	private EState m_eState = EState.Dead;

	public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, 
                                FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false, float fDamageBuffFactor = 1f)
	{
		base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor);

		m_vFrom = vFrom;
		m_vDir = (vAt - vFrom).normalized;
		
		m_vPos = vFrom;
		m_vAt = vAt;
		
		transform.localPosition = vFrom;
		transform.LookAt(vAt);
		
		// A repeat Launch while already Active only moves the end points; scale, shader values and
		// audio are left as they were.
		if (m_eState == EState.Dead)
		{
			m_vScale = MainObject.transform.localScale;
			m_defaultXScale = m_vScale.x;
			
			SetVisible(true);
			
			if (m_MtlInst == null)
				m_MtlInst = new Material(Renderers[0].sharedMaterial);
			m_eState = EState.Active;
			
			// initialize the beam length / scale
			m_fLen = (vAt - vFrom).magnitude;
			
			// Writes onto each renderer's own material instance, and only for properties its
			// shader has, so DefaultFloatValues entries are read only when the matching property
			// exists.
			for(int i=0; i<Renderers.Length; ++i)
			{
				if(Renderers[i].material.HasProperty("_LayerSpeed1"))
                {
                    Renderers[i].material.SetFloat("_LayerSpeed1", m_fLen + DefaultFloatValues[0]);
                }
				if(Renderers[i].material.HasProperty("_LayerSpeed2"))
                {
                    Renderers[i].material.SetFloat("_LayerSpeed2", DefaultFloatValues[1] - m_fLen);
                }
				// Tiling is changed only when the beam is longer than the default scale: with
				// length 20 and DefaultFloatValues[2] of 5, _MainTex repeats 4 times along the
				// beam.
				if(m_fLen > m_defaultXScale)
				{
					if(Renderers[i].material.HasProperty("_MainTex"))
	                {
	                    Renderers[i].material.SetTextureScale("_MainTex", new Vector2(m_fLen / DefaultFloatValues[2], 1));
	                }
	                if(Renderers[i].material.HasProperty("_MainTex2"))
	                {
	                    Renderers[i].material.SetTextureScale("_MainTex2", new Vector2(m_fLen / DefaultFloatValues[3], 1));
	                }
                }
			}
			
			PTAudio.GetInstance().Play(PTAudioID, vFrom, false);
		}
	}
	
	public override void OnReturnToPool()
	{
    }

	void Update()
	{
        switch (m_eState)
		{
			case EState.Active:
			{
				// Runs every frame against the same stored end points, so damage is applied once
				// per frame for as long as the segment hits an attackable object.
				CheckForHit(m_vFrom, m_vAt);
			}
			break;
			
			case EState.Dead:
			break;
		}
	}

	public void StopFiring()
	{
		// Update never sets Dead by itself, so a beam lasts until this is called.
		m_eState = EState.Dead;

        PTPoolManager.ReturnToPool(gameObject);
	}

	private void UpdateBeam(Vector3 vFrom, Vector3 vTo)
	{
		m_fLen = (vTo - vFrom).magnitude;
		
		// The beam length is written straight into the x scale, so MainObject's model must span
		// one unit along local x at scale 1.
		m_vScale.x = m_fLen;
		MainObject.transform.localScale = m_vScale;
	}

	private bool CheckForHit(Vector3 vFrom, Vector3 vTo)
	{
		Vector3 vDir = vTo - vFrom;
		Ray r = new Ray(vFrom, vDir.normalized);
		RaycastHit rcInfo;
		// The ray reaches 0.1 past the target so that a surface lying exactly at the target point
		// still counts as hit.
		if(Physics.Raycast(r, out rcInfo, vDir.magnitude + 0.1f, m_iCollisionLayers))
		{
			
			// Cuts the beam at the hit point for this frame.
			vTo = m_vPos = rcInfo.point;
			UpdateBeam(m_vFrom, vTo);
			
			AttackableObject atkObj = GetAttackable(rcInfo.collider.gameObject);

			EShieldHitResult eResult = EShieldHitResult.Impacted;
			bool bShield = false;
			bool bBlocked = true;
			m_AttackInfo.HitPos = rcInfo.point;
			m_AttackInfo.HitNormal = rcInfo.normal;
			m_AttackInfo.HitCollider = rcInfo.collider;
			m_AttackInfo.OriginPos = m_vFrom;
			
			if(null != atkObj)
			{
				bShield = atkObj.gameObject.layer == LayerHelper.GetShieldLayer();

				if(bShield)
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
				// Clears the shield bit from the layer mask, so next frame's ray passes through
				// the shield and reaches what lies behind it.
				m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
			}
			else
			{
				AttackableObjectManager.ApplyDamage(m_AttackInfo, atkObj);
				
				if(eResult != EShieldHitResult.PartBlocked && null != ExplosionPrefab)
				{
	        		GameObject prj = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
	        		if (prj)
	        		{
						// Non-shield hits snap the explosion toward the target, while shield hits
						// keep the raw hit point.
						if(!bShield)
	        				vTo = SnapToTarget(vTo, atkObj, ExplosionSnapDist);
	
		        		prj.transform.localPosition = vTo;
						prj.transform.localRotation = Quaternion.identity;
	        		}
				}
			}
			
			// Update ignores this value; it is false only when the beam passed through a shield.
			return bBlocked;
		}
		// No hit, so the beam spans the full distance to the target point.
		UpdateBeam(m_vFrom, vTo);
		return false;
	}

	private void SetVisible(bool bEnable)
	{
		if (bEnable)
		{
			MainObject.SetActive(true);
		}
		else
		{
			MainObject.SetActive(false);
		}
	}
	
}
