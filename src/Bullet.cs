using UnityEngine;

public class Bullet
{
	enum EState
	{
		Active,
		Dead
	}

	/// <summary>
	/// A bullet dies after spending more than 0.2 s in a row off-screen, or after more than 3 s of
	/// total flight.
	/// </summary>
	private const float k_fTimeOffScreenThreshold = 0.2f;
	private const float k_fFlightTimeBeforeDespawn = 3f;

	private BulletManager		m_Mgr;
	private BulletDef			m_Def;
	private Matrix4x4			m_Matrix;
	
	private Vector3				m_vPos;
	private Vector3				m_vFrom;
	private Vector3				m_vAt;
	private Vector3				m_vDir;
	
	private float				m_fTimeOffScreen;
	private float				m_fDespawnTimer;
	private EState				m_eState;
	
	private float				m_fDistTravelled;
	private AttackInfo			m_AttackInfo = new AttackInfo();
	
	private int					m_iCollisionLayers;
	
	private float				m_DammageBuffFactor = 1;
	private int					m_NPCAttackID ;
	private int					m_iLevel ;
	private string 				m_sSourceUnitID;
	private bool 				m_bApplyDamageModifier ;
	private float				m_range;
	private FactionType			m_SourceFaction = FactionType.Ork;

	public void Launch( BulletManager mgr, BulletDef def, Vector3 vFrom, Vector3 vAt, AttackableObject parent, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageModifier = false)
	{
		m_Mgr = mgr;
		m_Def = def;
		m_vPos = m_vFrom = vFrom;
		m_vDir = (vAt - vFrom).normalized;
		m_fTimeOffScreen = 0f;
		m_fDespawnTimer = 0f;
		m_eState = EState.Active;
		m_fDistTravelled = 0f;
		m_NPCAttackID = iNPCAttackID ;
		// The parent must not be null; its level and unit ID are copied now, so later changes to
		// the parent do not affect the bullet.
		m_iLevel = parent.GetLevel();
		m_sSourceUnitID = parent.UnitID;
		m_bApplyDamageModifier = bApplyDamageModifier ;
		m_SourceFaction = sourceFaction;
		// Range applies only to bullets without an attack definition. It is the launch distance,
		// so such a bullet dies once it passes its target point.
		m_range = ( def.AttackDefiniton != null ) ? 0.0f : (vAt - vFrom).magnitude;

		// setup collision mask
		if( parent.IsFriendly() == true)
		{
			// Friendly shooters only test against enemy layers; all others test against both
			// friendly and enemy layers.
			m_iCollisionLayers = LayerHelper.EnemyShotLayerMask();			
		}
		else
		{
			m_iCollisionLayers = LayerHelper.FriendlyAndEnemyShotMask();
		}
	}
	
	public bool Update( float fTimeStep, Plane[] camFrustum )
	{
		switch (m_eState )
		{
			case EState.Active:
				Vector3 vLast = m_vPos;
				m_vPos += m_vDir * m_Def.Speed * fTimeStep;
				m_fDistTravelled += m_Def.Speed * fTimeStep;
				// On a hit, nothing is moved on or drawn for that frame, and the bullet has
				// usually been marked dead already.
				if( CheckForHit(vLast, m_vPos) == false )
				{
					m_fDespawnTimer += fTimeStep;

					// check to see if bullet is off screen for more than a certain amount of time. If it is then we can just kill it
					// technically we still just do a view frustum check for all the planes. I didn't bother doing the LookAtPoint check because the bullets live so little on screen if its FOV angle.

					// set up flag
					bool posInFrustum = true;

					// loop through all the planes and check if it falls outside
					for(int i = 0; i < 6; ++i)
					{
						if(!camFrustum[i].GetSide(m_vPos))
						{
							posInFrustum = false;
						}
					}

					// if its in view reset the timer, if not increment it
					if(posInFrustum == true)
					{
						m_fTimeOffScreen = 0;
					}
					else
					{
						m_fTimeOffScreen += fTimeStep;
					}

					// check the threshold and ensure bullet doesn't stay in game for longer than 3 seconds
					if( m_fTimeOffScreen > k_fTimeOffScreenThreshold || m_fDespawnTimer > k_fFlightTimeBeforeDespawn)
					{
						m_eState = EState.Dead;
					}
					// The visible trail grows with half the distance travelled, up to Length, so
					// it never reaches back behind the muzzle. For example, after 2 units
					// travelled with a Length of 5, the trail is 1 unit long.
					float fLength = Mathf.Min(m_Def.Length, (m_fDistTravelled * 0.5f));
					float fWidth = m_Def.Width;
					// Setup the matrix to render it
					if( m_Def.RenderType == BulletDefRenderType.Mesh )
					{
						Vector3 vScale = new Vector3(fWidth, fWidth, -fLength);
						Vector3 vTranslate = m_vPos;

						m_Matrix.SetTRS( vTranslate, Quaternion.LookRotation(m_vDir), vScale );
					}
					else
					{
						// The quad is centred half a trail length behind the tip and billboarded
						// around its direction of travel, so it faces the camera.
						Vector3 vCentre = (m_vPos - (fLength*0.5f*m_vDir));
						Vector3 vCameraDir = (CameraManager.GetInstance().GetMainCamera().transform.position - m_vPos).normalized;
	
						Vector3 xBasis = m_vDir;
						Vector3 zBasis = vCameraDir;
						Vector3 yBasis = Vector3.Cross(xBasis, zBasis).normalized;
						zBasis = Vector3.Cross(xBasis, yBasis);
	
						m_Matrix.m00 = xBasis.x * fLength;
						m_Matrix.m10 = xBasis.y * fLength;
						m_Matrix.m20 = xBasis.z * fLength;
						m_Matrix.m30 = 0f;
	
						m_Matrix.m01 = yBasis.x * fWidth;
						m_Matrix.m11 = yBasis.y * fWidth;
						m_Matrix.m21 = yBasis.z * fWidth;
						m_Matrix.m31 = 0f;
	
						m_Matrix.m02 = zBasis.x;
						m_Matrix.m12 = zBasis.y;
						m_Matrix.m22 = zBasis.z;
						m_Matrix.m32 = 0f;
						
						m_Matrix.m03 = vCentre.x;
						m_Matrix.m13 = vCentre.y;
						m_Matrix.m23 = vCentre.z;
						m_Matrix.m33 = 1f;
					}
	
					Graphics.DrawMesh( m_Def.RenderMesh, m_Matrix, m_Def.RenderMtl, 0 );
				}
			break;
			
			case EState.Dead:
				return( true );
			
			default: break;
		}
		
		Debug.DrawLine(m_vPos, m_vPos - m_vDir );
		
		return( false );
	}
	
	private bool CheckForHit( Vector3 vFrom, Vector3 vTo )
	{
		// without an attack definition the bullet deals no damage and dies once it has travelled its range
		if( m_Def.AttackDefiniton == null )
		{
			// Compares squared distances to avoid a square root: 10 units of range is compared
			// against 100.
			if((m_vPos - m_vFrom).sqrMagnitude > m_range * m_range)
			{
				m_eState = EState.Dead;
				return true;
			}

			return false;
		}

		Vector3 fullMove = (vTo - vFrom);
		Ray ray = new Ray( vFrom, fullMove.normalized);
		RaycastHit hit;
		// Casts along this frame's movement only, so a fast bullet cannot tunnel through thin
		// colliders between frames.
		if(Physics.Raycast( ray,  out hit, fullMove.magnitude, m_iCollisionLayers))
		{
			m_vPos = hit.point;

			AttackableObject ato = Projectile.GetAttackable(hit.collider.gameObject);
			
			bool bIsShield = false;
			bool bTryExplodingOnImpact = true;

			EShieldHitResult shieldHitResult = EShieldHitResult.Impacted;
			if( ato != null )
			{
				// The attack info is refilled on each hit from the definition at the shooter's
				// level, overwriting what the previous hit stored.
				m_Def.AttackDefiniton.GetAttackInfo( m_AttackInfo, m_iLevel );
				m_AttackInfo.HitPos = hit.point;
				m_AttackInfo.HitNormal = hit.normal;
				m_AttackInfo.HitCollider = hit.collider;
				m_AttackInfo.NPCAttackID = m_NPCAttackID ;
				m_AttackInfo.OriginPos = m_vFrom ;
				m_AttackInfo.SourceUnitID = m_sSourceUnitID ;
				m_AttackInfo.SourceFaction = m_SourceFaction;

				if( m_bApplyDamageModifier )
				{
					float fNPCDamage = GameData.GetInstance().GetSelectedLevel().GetNPCDamage();

					// NPC need to apply damage modifier as specified in its AttackDefinition asset
					m_AttackInfo.Damage = m_AttackInfo.Damage * m_Def.AttackDefiniton.NPCDamageModifier * fNPCDamage;
				}

				bIsShield = ( ato.gameObject.layer == LayerHelper.GetShieldLayer() );
				if( bIsShield )
				{
					// disambiguate shield component
					PlayerShield ps = ato as PlayerShield;

					// intial reaction
					shieldHitResult = ps.TestForBlock(m_AttackInfo);
				}
			}

			// was the attack absorbed?
			if( shieldHitResult == EShieldHitResult.Blocked )
			{
				// bullet dies within shield as if it had hit something.
				// shieldHitResult.Blocked ensures we don't attempt onAttacked again...
			}

			// did the missile pass through the object (shield) ?
			else if( shieldHitResult == EShieldHitResult.PassedThrough )
			{
				// The shield layer is removed from the mask for good, so the bullet flies on and
				// can still hit whatever lies behind it.
				bTryExplodingOnImpact = false;

				// use raycast to detect potential impact after shield - outlying area
				m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
			}

			else
			{
				if( ato != null )
				{
					ato.OnAttacked( m_AttackInfo );
				}

				// is there an impact effect to show?
				if (shieldHitResult != EShieldHitResult.PartBlocked)
				{
					if (m_Def.ImpactPrefab != null)
					{
						GameObject effect = PTPoolManager.AllocFromPool(m_Def.ImpactPrefab, PTPoolManager.EObjectType.FX);

						if (effect)
						{
							effect.transform.localPosition = vTo;
							effect.transform.localRotation = Quaternion.identity;
						}
					}
				}
			}

			// did the projectile impact the shield or some other AttackableObject?
			if(bTryExplodingOnImpact)
			{
				if( ato != null && ato.gameObject.name == "[Player]")
				{
					PTAudio.GetInstance().Play("Player_Ricochet",m_vPos,false);
				}

				// end-of-life for the projectile
				m_eState = EState.Dead;
			}

			// Returns false when the bullet passed through a shield, so the caller keeps it flying
			// and drawn.
			return( bTryExplodingOnImpact );
		}

		return( false );
	}
}
