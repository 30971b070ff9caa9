/*
 * Beam projectile that grows from its launch point along a fixed direction at Speed units per
 * second. Each frame it raycasts only the newly covered segment. A hit stretches the beam to the
 * hit point, applies damage or a shield result, and usually ends the beam; reaching MaxRange also
 * ends it. A dead beam fades its material copy by FadeSpeed and then returns itself to the pool.
 * Launch must run before Update, since it creates the material copy that Update writes to.
 */
using UnityEngine;

// Beam weapon projectile that extends to a colliding surface
public class ProjectileBeam : Projectile
{
	public float Speed = 10f;
	public float MaxRange = 500f;
	public float FadeSpeed = 2f;
	public GameObject MainObject;
	public GameObject ExplosionPrefab;
	public Renderer[] Renderers;
	public string PTAudioID = string.Empty;

	private Vector3 m_vFrom;
	private Vector3 m_vAt;
	private Vector3 m_vDir;
	private Vector3 m_vPos;
	private Vector3 m_vScale;
	private Vector4 m_vShaderControl;

	private const float k_fTimeOffScreenThreshold = 0.2f;
	private const float k_fFlightTimeBeforeDespawn = 3.0f;
	private const float k_fTimeBeforeDespawn = 2.0f;

	private float m_fTimeOffScreen;
	private float m_fDespawnTimer;

	enum EState
	{
		Active,
		Dead
	};
	EState m_eState;

	float m_fIntensity;

	Material m_MtlInst;
	
	//------------------------------------------------------
	public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel, AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false, float fDamageBuffFactor = 1f)
	{
		base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor);

		// Instanced material
		if (m_MtlInst == null)
			m_MtlInst = new Material(Renderers[0].sharedMaterial);
		// One material copy is made per pooled object and kept across launches. It is assigned to
		// all Renderers so the alpha fade reaches every part.
		foreach (Renderer renderer in Renderers)
		{
			renderer.sharedMaterial = m_MtlInst;
		}

		m_vFrom = vFrom;
		m_vDir = (vAt - vFrom).normalized;
		m_vPos = vFrom;
		transform.localPosition = vFrom;
		transform.LookAt(vAt);
		
		SetVisible(true);
		m_fTimeOffScreen = 0;
		m_fDespawnTimer = 0;
		m_eState = EState.Active;
		m_fIntensity = 1f;

		m_vScale = MainObject.transform.localScale;
		// The beam's length lives in scale x and starts at 0 on each launch.
		m_vScale.x = 0f;
		MainObject.transform.localScale = m_vScale;

		PTAudio.GetInstance().Play(PTAudioID, vFrom, false);

		m_vShaderControl.Set(10f, 2f, 20f, 0f);
	}

	public override void OnReturnToPool()
	{
		
	}
	
	//------------------------------------------------------
	void Update()
	{
		float fDeltaTime = Time.deltaTime;
		
		switch (m_eState)
		{
			case EState.Active:
				// Move forward and test for collision
				Vector3 vPrev = m_vPos;
				// Advances the tip by Speed times frame time along the launch direction.
				Vector3 vNext = vPrev + m_vDir * Speed * fDeltaTime;

				// Handle collision
				if (!CheckForHit(vPrev, vNext))
				{
					// If no collision, extend beam
					UpdateBeam(m_vFrom, vNext);
					// Compared against beam length, so Speed 10 and MaxRange 500 end an
					// unobstructed beam after about 50 seconds.
					if (m_vScale.x > MaxRange)
					{
						// Die if we reached max range
						m_eState = EState.Dead;
					}
				}

				m_vPos = vNext;
				break;
			
			case EState.Dead:
				// Die and fade out
				m_fIntensity = Mathf.Max(0, m_fIntensity - Time.deltaTime * FadeSpeed);
				// The object goes back to the pool only once it has fully faded.
				if (m_fIntensity <= 0)
				{
					SetVisible(false);
					PTPoolManager.ReturnToPool(gameObject);
				}
				break;
		}

		// Update transparency/other shader controls
		Color col = m_MtlInst.color;
		col.a = m_fIntensity;
		m_MtlInst.color = col;
		m_MtlInst.SetVector("_Control", m_vShaderControl);
	}

	//------------------------------------------------------
	private void UpdateBeam(Vector3 vFrom, Vector3 vTo)
	{
		float length = (vTo - vFrom).magnitude;
		m_vScale.x = length;
		MainObject.transform.localScale = m_vScale;

		m_vShaderControl.x = length;
		// Shader control x tracks the beam length and z tracks twice the length.
		m_vShaderControl.z = length * 2f;
	}

	//------------------------------------------------------
	private bool CheckForHit(Vector3 vFrom, Vector3 vTo)
	{
		Vector3 vSeg = vTo - vFrom;

		Ray ray = new Ray(vFrom, vSeg.normalized);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, vSeg.magnitude, m_iCollisionLayers))
		{
			// Pulls the tip back to the hit point, so the beam ends at the surface it struck.
			vTo = m_vPos = hitInfo.point;
			UpdateBeam(m_vFrom, vTo);

			AttackableObject attackable = GetAttackable(hitInfo.collider.gameObject);
			EShieldHitResult hitResult = EShieldHitResult.Impacted;
			bool bIsShield = false;
			bool bKillBeam = true;

			m_AttackInfo.HitPos = hitInfo.point;
			m_AttackInfo.HitNormal = hitInfo.normal;
			m_AttackInfo.HitCollider = hitInfo.collider;
			m_AttackInfo.OriginPos = m_vFrom;

			if (attackable != null)
			{
				bIsShield = attackable.gameObject.layer == LayerHelper.GetShieldLayer();
				if (bIsShield)
				{
					PlayerShield shield = attackable as PlayerShield;
					hitResult = shield.TestForBlock(m_AttackInfo);
				}
			}

			if (hitResult == EShieldHitResult.Blocked)
			{
				Haptics.Instance.TriggerImpact(Haptics.ImpactTypes.Light);
			}
			else if (hitResult == EShieldHitResult.PassedThrough)
			{
				bKillBeam = false;
				// On a pass-through, the shield layer is cleared from this beam's mask, so later
				// raycasts skip shields until the next Launch recomputes the mask.
				m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
			}
			else
			{
				// Damage is applied on Impacted and PartBlocked results, including when the
				// collider has no AttackableObject.
				AttackableObjectManager.ApplyDamage(m_AttackInfo, attackable);

				// Instantiate explosion prefab
				if (hitResult != EShieldHitResult.PartBlocked && ExplosionPrefab != null)
				{
					GameObject newGo = PTPoolManager.AllocFromPool(ExplosionPrefab, PTPoolManager.EObjectType.FX);
					if (newGo)
					{
						if (!bIsShield)
						{
							vTo = SnapToTarget(vTo, attackable, ExplosionSnapDist);
						}
						newGo.transform.localPosition = vTo;
						newGo.transform.localRotation = Quaternion.identity;
					}
				}
			}

			if (bKillBeam)
			{
				m_eState = EState.Dead;
			}
			// True tells Update not to extend the beam further this frame.
			return bKillBeam;
		}

		return false;
	}

	//------------------------------------------------------
	void SetVisible(bool bEnable)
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
