/*
 * Draws a beam from a launch transform that grows along its forward axis. It deals damage on a
 * tick timer to whatever the beam's raycast touches, and on its first contact it can chain
 * lightning arcs to nearby enemies. Launch records the source, caches shader property ids, and
 * resets length, intensity, timers and impact effects. Update runs the Active or fading Dead
 * state, then pushes the beam length and intensity into the mesh scale, the shader values and the
 * impact effects every frame. DoArcing runs at most once per launch, from the first frame the ray
 * hits anything.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProjectileLasCannon : Projectile
{
    public enum EStyle
    {
        Laser,
        Lightning
    }
    public EStyle Style;

    public float Duration = 1.5f;
    public float TimePerTick = 0.2f;
    public float Speed = 10.0f;
    public float MaxRange = 500.0f;
    public GameObject MeshObject;
    public string PTAudioID = string.Empty;
    public float FadeSpeed = 2.0f;
    public bool OneDamageTickOnly;

    public GameObject ArcPrefab;
    public int ArcCount;
    public AttackDef ArcAttackDef;
    public ParticleSystem[] ImpactEffects;
    public GameObject ImpactEffectRoot;
    /// <summary>
    /// Filled from ArcAttackDef in Launch, only when ArcAttackDef is set, and used for every arc's
    /// damage.
    /// </summary>
    protected AttackInfo m_ArcAttackInfo = new AttackInfo();

    private AttackableObjectReference m_srcObject;
    private Vector3 m_vFrom;
    private Vector3 m_vAt;
    private Vector3 m_vDir;
    private Vector3 m_vPos;
    private Vector3 m_vScale;
    private Vector4 m_vShaderControl;

    private enum EState
    {
        Active,
        Dead
    }
    private EState m_eState;

    private float m_fTimeToLive;
    private float m_fTimeToTick;
    private float m_fIntensity;
    private float m_fLength;
    /// <summary>
    /// True only while repeat ticks are allowed; with OneDamageTickOnly it stays false, so the tick
    /// timer never counts down.
    /// </summary>
    private bool m_ticking;
    private bool m_arcingDone;
    
    private int m_colorPropertyId;
    private int m_effectControlPropertyId;
    private int m_animTimeId;
    
    private MaterialPropertyBlock m_mtlPropertyBlock;
    private Color m_initialCol;
    private bool m_blockable;
    private float m_originalDmg;
    private float m_animTimer;

    //------------------------------------------------------------------------
    public override void Launch(Vector3 vFrom, Vector3 vAt, Vector3 vTargetVel,
        AttackableObject parent, Vector3 vOffset, FactionType sourceFaction, int iNPCAttackID = 0, bool bApplyDamageMod = false,
        float fDamageBuffFactor = 1.0f)
    {
        // The beam ends as soon as this reference stops being valid.
        m_srcObject = parent.Ref;


        base.Launch(vFrom, vAt, vTargetVel, parent, vOffset, sourceFaction, iNPCAttackID, bApplyDamageMod, fDamageBuffFactor);

        m_effectControlPropertyId = Shader.PropertyToID("_Control");
        m_colorPropertyId = Shader.PropertyToID("_Color");
        m_animTimeId = Shader.PropertyToID("_AnimTime");
        m_mtlPropertyBlock = new MaterialPropertyBlock();
        // A fresh property block per launch keeps per-beam shader values off the shared material,
        // whose colour is read once as the base colour.
        MeshObject.GetComponent<Renderer>().SetPropertyBlock(m_mtlPropertyBlock);
        m_initialCol = MeshObject.GetComponent<Renderer>().sharedMaterial.color;

        // The beam starts 0.5 units long and grows at Speed units per second in Update.
        m_fLength       = 0.5f;

        m_vFrom         = vFrom;
        m_vDir          = (vAt - vFrom).normalized;
        m_vPos          = vFrom;
        
        transform.localPosition = vFrom;
        transform.LookAt(vAt);
        
        m_eState        = EState.Active;
        m_fIntensity    = 1.0f;
        m_fTimeToLive   = Duration;
        m_fTimeToTick = 0.0f;

        m_vScale = MeshObject.transform.localScale;
        m_vScale.z = 0.0f;
        // The mesh's z scale is the beam length, so zeroing it hides the beam until Update sets
        // the length.
        MeshObject.transform.localScale = m_vScale;
        MeshObject.SetActive(false);
        PTAudio.GetInstance().Play(PTAudioID, vFrom);

        m_vShaderControl.Set( 10.0f, 2.0f, 20.0f, 0.0f);
        m_mtlPropertyBlock.SetVector(m_effectControlPropertyId, m_vShaderControl);
        MeshObject.GetComponent<Renderer>().SetPropertyBlock(m_mtlPropertyBlock);
        
        // Saved so each damage tick can restore these fields after the shield test and damage
        // call.
        m_blockable = m_AttackInfo.Blockable;
        m_originalDmg = m_AttackInfo.Damage;

        for (int i = 0; i < ImpactEffects.Length; ++i)
        {
            ImpactEffects[i].Clear();
            ImpactEffects[i].Play();
            var emission = ImpactEffects[i].emission;
            // The impact effects keep playing but emit only on frames where the ray hits
            // something.
            emission.enabled = false;
        }

        // Gives each beam its own random starting point for the lightning animation time.
        m_animTimer = Random.Range(0.0f, 100.0f);

        m_arcingDone = false;

        if(ArcAttackDef !=null)
        {
            int unitLevel = parent.GetLevel();

            ArcAttackDef.GetAttackInfo(m_ArcAttackInfo, unitLevel);
            m_ArcAttackInfo.NPCAttackID = iNPCAttackID;
            m_ArcAttackInfo.SourceUnitID = parent.UnitID;
            m_ArcAttackInfo.SourceFaction = sourceFaction;

        }
    }

    //------------------------------------------------------------------------
    public override void OnReturnToPool()
    {
    }

    //------------------------------------------------------------------------
    void Update()
    {
        float fDT = Time.deltaTime;
        bool enableImpacts = false;
        switch (m_eState)
        {
            case EState.Active:

                m_fTimeToLive -= Time.deltaTime;

                // Both running out of Duration and losing the source object switch to the
                // fade-out.
                if (m_fTimeToLive <= 0.0f || !m_srcObject.IsValid())
                {
                    m_eState = EState.Dead;
                }
                else
                {
                    // The beam follows m_launchTransform each frame, so it stays attached as the
                    // source moves.
                    m_vPos = m_launchTransform.position;
                    transform.position = m_vPos;
                    MeshObject.transform.localPosition = Vector3.zero;

                    float fRange = MaxRange;

                    Ray ray;    
                    ray = new Ray(m_vPos, MeshObject.transform.forward);

                    //Allow collisions with the shield only while it blocks this attack
					bool bIsBlocked = Game.GetInstance().GetPlayer().GetShield().IsAttackBlocked(m_AttackInfo.NPCAttackID);
					if (bIsBlocked)
					{
						// The shield layer is in the mask only on frames where the player's shield
						// is blocking this attack id, so at other times the beam goes through the
						// shield.
						m_iCollisionLayers |= 1 << LayerHelper.GetShieldLayer();
					}
                    else 
                    {
                        m_iCollisionLayers &= ~(1 << LayerHelper.GetShieldLayer());
                    }

                    RaycastHit hitInfo;
                    //get hit a little further than the visuals length so that we can always detect collisions.
                    float rayLength = (m_fLength + 1.0f);
                    AttackableObject target = null;
                    bool didHit = Physics.Raycast(ray, out hitInfo, rayLength, m_iCollisionLayers);

                    if (didHit)
                    {
                        target = Projectile.GetAttackable(hitInfo.collider.gameObject);
                        if (target != null)
                        {
                            bool bIsShield = (target.gameObject.layer == LayerHelper.GetShieldLayer());

                            m_AttackInfo.HitPos = hitInfo.point;
                            m_AttackInfo.HitNormal = hitInfo.normal;
                            m_AttackInfo.HitCollider = hitInfo.collider;
                            m_AttackInfo.OriginPos = m_vFrom;

                            // m_fTimeToTick starts at 0, so the first contact deals damage at
                            // once; later ticks come every TimePerTick seconds.
                            if (m_fTimeToTick <= 0.0f)
                            {
                                m_fTimeToTick = OneDamageTickOnly ? 100.0f : TimePerTick; //if OneDamageTickOnly then set a new tick timer that's so long that it'll never tick again.
                                m_ticking = !OneDamageTickOnly;

                                if (bIsShield)
                                {
                                    PlayerShield shield = target as PlayerShield;
                                    shield.TestForBlock(m_AttackInfo);
                                }

                                AttackableObjectManager.ApplyDamage(m_AttackInfo, target);

                                // Blocked, Blockable and Damage are put back to their launch
                                // values, so whatever the shield test and damage call left in them
                                // does not carry into the next tick.
                                m_AttackInfo.Blocked = false;
                                m_AttackInfo.Blockable = m_blockable;
                                m_AttackInfo.Damage = m_originalDmg;
                            }
                        }
                        // Any hit, attackable or not, stops the beam's range at the hit distance.
                        fRange = Mathf.Min(hitInfo.distance, fRange);
                        enableImpacts = true;

                        // Arcing starts from the first hit of any kind, even when target is null,
                        // and m_arcingDone keeps it from running again for this launch.
                        if(enableImpacts && ArcCount > 0 && !m_arcingDone)
                        {
                            m_arcingDone = true;
                            DoArcing(hitInfo.point, target);
                        }
                    }

                    if (m_ticking)
                    {
                        m_fTimeToTick = Mathf.Max(0.0f, m_fTimeToTick - Time.deltaTime);
                    }

                    // Example: at length 3 with Speed 10, a 0.1 second frame makes it 4, unless a
                    // hit 3.5 units away caps it at 3.5; the length can also shrink when a closer
                    // hit appears.
                    m_fLength = Mathf.Min(m_fLength + fDT * Speed, fRange);
                }

                break;

            case EState.Dead:
                enableImpacts = false;
                // Intensity falls by FadeSpeed per second, so from 1 at the default of 2 it fades
                // in 0.5 seconds before the beam returns to the pool.
                m_fIntensity = Mathf.Max(0.0f, m_fIntensity - Time.deltaTime * FadeSpeed);
                if (m_fIntensity <= 0.0f)
                {
                    PTPoolManager.ReturnToPool(gameObject);
                }
                break;

            default:
                break;
        }

        m_vScale.z = m_fLength;
        MeshObject.transform.localScale = m_vScale;

        Color col = m_initialCol;
        col.a *= m_fIntensity;
        if( Style == EStyle.Laser)
        {
            // Shader values scale with length. Example: a laser 10 units long gets x 1.5, y 20 and
            // z 20, and w carries the intensity used for the fade.
            m_vShaderControl.x = m_fLength * 0.15f;      // sample size            
        }
        else
        {
            m_animTimer += Time.deltaTime;
            m_mtlPropertyBlock.SetFloat(m_animTimeId, m_animTimer);
            m_vShaderControl.x = m_fLength * 0.02f;      // sample size            
        }
        m_vShaderControl.y = m_fLength * 2.0f;      // cut-off transition
        m_vShaderControl.z = m_fLength * 2.0f;      // amplification
        m_vShaderControl.w = m_fIntensity;

        m_mtlPropertyBlock.SetVector(m_effectControlPropertyId, m_vShaderControl);
        m_mtlPropertyBlock.SetColor(m_colorPropertyId, col);
        MeshObject.GetComponent<Renderer>().SetPropertyBlock(m_mtlPropertyBlock);

        Vector3 impactPos = MeshObject.transform.localPosition;
        impactPos.z = m_fLength;
        // The impact effects sit at the beam's tip, which matches the hit point when the beam is
        // cut short.
        ImpactEffectRoot.transform.localPosition = impactPos;
        ImpactEffectRoot.transform.localRotation = MeshObject.transform.localRotation;

        // disable when drained
        bool bEnableMesh = m_fLength > 0.0f;
        // SetActive is called only when the state changes; with the 0.5 starting length the mesh
        // turns on in the first frame.
        if (MeshObject.activeSelf != bEnableMesh)
        {
            MeshObject.SetActive(bEnableMesh);
        }

        for (int i = 0; i < ImpactEffects.Length; ++i)
        {
            var emission = ImpactEffects[i].emission;
            emission.enabled = enableImpacts; 
        }

    }

    public void DoArcing(Vector3 impactPoint, AttackableObject initialHitTarget)
    {
        List<AttackableObject> enemyObjs = new List<AttackableObject>();
        List<AttackableObject> possibleTargets = new List<AttackableObject>();
        // Candidates come from all enemy objects, not only those near the beam.
        AttackableObjectManager.GetEnemyObjects(enemyObjs);

        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        PlayerStats stats = playerData.GetStats();

        float minRadiusToTarget = 1.5f;
        // The radius comes from the player's stats and is scaled by a multiplayer multiplier when
        // multiplayer is active.
        float blastRadius = stats.m_fCannonBlastRadius;

        if (GameData.GetInstance().IsMultiplayerActive())
        {
            blastRadius *= CoreValues.Get().MultiplayerValues.LightningCannonBlastRadiusMultiplier;
        }

        //pick a target
        for (int i = 0; i < enemyObjs.Count; i++)
        {
            AttackableObject target = enemyObjs[i];
            if (target != initialHitTarget)
            {
                Vector3 targetPos = enemyObjs[i].GetWorldTargetingCenterPos(0.5f);
                Vector3 diff = targetPos - impactPoint;

                // Only the two faction values listed here count, and the target the beam hit is
                // left out.
                bool validTarget = enemyObjs[i].Faction == FactionType.Ork || enemyObjs[i].Faction == FactionType.Chaos;

                // Objects closer than 1.5 units or at least blastRadius away from the impact point
                // are not candidates.
                if (validTarget && diff.magnitude > minRadiusToTarget && diff.magnitude < blastRadius)
                {
                    possibleTargets.Add(enemyObjs[i]);
                }
            }
        }

        int arcsLeft = ArcCount;
        // Each arc picks a random candidate and removes it, so no target is hit twice. Example:
        // ArcCount 3 with 2 candidates gives 2 arcs.
        while (possibleTargets.Count > 0 && arcsLeft > 0)
        {
            arcsLeft--;
            AttackableObject target = possibleTargets[Random.Range(0,possibleTargets.Count)];
            Vector3 targetPos = target.GetWorldTargetingCenterPos(0.5f);

            GameObject arc = PTPoolManager.AllocFromPool(ArcPrefab, PTPoolManager.EObjectType.FX);
            LightningArc arcObj = arc.GetComponent<LightningArc>();
            arcObj.Init(impactPoint, targetPos);

            m_ArcAttackInfo.HitPos = targetPos;
            // No collider is hit for an arc, so the hit normal points from the target back toward
            // the beam's impact point.
            m_ArcAttackInfo.HitNormal = (impactPoint - targetPos).normalized;
            m_ArcAttackInfo.HitCollider = null;

            m_ArcAttackInfo.OriginPos = impactPoint;
            AttackableObjectManager.ApplyDamage(m_ArcAttackInfo, target);

            possibleTargets.Remove(target);
        }
    }
}
