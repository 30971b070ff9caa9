/*
 * A pooled explosion effect. When it is taken from the pool it triggers its volume and trail
 * children, plays its particle systems and an optional positional sound, and caches any
 * ExplosionDebris on the same object. Each Update polls particles, debris, volumes and trails, and
 * hands the object back to the pool once none of them is active. ApplyBlastAOE is called
 * separately to deal area damage built from the configured attack definition.
 */
using UnityEngine;

public class ExplosionPooled : PTPoolable
{
    [SerializeField]
    ParticleSystem[] m_particles = null;
    [SerializeField]
    ParticleSystem[] m_particleSubEmitters = null;
    [SerializeField]
    VolumeExplosion[] m_subVolumes = null;
    [SerializeField]
    VolumeTrails[] m_subTrails = null;
    [SerializeField]
    AttackDef m_AttackDef = null;

    [SerializeField]
    string m_PTAudioID;

    AttackInfo m_AttackInfo;

    ExplosionDebris m_Debris = null;

    [SerializeField]
    protected LayerMask m_iCollisionLayers = 0;

    public override void OnAllocFromPool()
    {
        for (int i = 0; i < m_subVolumes.Length; i++)
        {
            m_subVolumes[i].Trigger();
        }
        for (int i = 0; i < m_subTrails.Length; i++)
        {
            m_subTrails[i].Trigger();
        }
        for (int i = 0; i < m_particles.Length; i++)
        {
            m_particles[i].Play();
        }


        if (!string.IsNullOrEmpty(m_PTAudioID))
        {
            PTAudio.GetInstance().Play(m_PTAudioID, transform.position, false);
        }

        // Looked up on every allocation; a null result leaves debris out of the lifetime check in
        // Update.
        m_Debris = GetComponent<ExplosionDebris>();
    }

    public override void OnReturnToPool()
    {
        base.OnReturnToPool();

        // Clearing before stopping removes live particles at once, so nothing left over appears
        // when the object is reused.
        for (int i = 0; i < m_particleSubEmitters.Length; i++)
        {
            m_particleSubEmitters[i].Clear();
            m_particleSubEmitters[i].Stop();
        }
        for (int i = 0; i < m_particles.Length; i++)
        {
            m_particles[i].Clear();
            m_particles[i].Stop();
        }
    }

    void Update()
    {
        bool bAlive = false;
        for (int i = 0; i < m_particles.Length; i++)
        {
            bAlive |= m_particles[i].isPlaying;
        }

        if (m_Debris != null)
        {
            bAlive |= m_Debris.IsActive();
        }

        bool bVolActive = false;
        for (int i = 0; i < m_subVolumes.Length; i++)
        {
            bVolActive |= m_subVolumes[i].isPlaying;
        }

        bool bTrailsActive = false;
        for (int i = 0; i < m_subTrails.Length; i++)
        {
            bTrailsActive |= m_subTrails[i].isPlaying;
        }

        // All three groups must be idle; with empty arrays and no debris the object returns to the
        // pool on its first Update.
        if ((!bAlive) && (!bVolActive) && !bTrailsActive)
        {
            PTPoolManager.ReturnToPool(gameObject);
        }
    }

    //Attack Stuff
    AttackInfo GetAttackInfo(AttackDef m_AttackDef, int explosionLevel)
    {
        // Copies the definition's base fields into a fresh AttackInfo, then lets the definition
        // adjust it for the given explosion level.
        AttackInfo attackInfo = new AttackInfo();
        attackInfo.DamageType = m_AttackDef.DamageType;
        attackInfo.BlastRadius = m_AttackDef.BlastRadius;
        attackInfo.AoEPercentage = m_AttackDef.AoEPercentage;
        attackInfo.Damage = m_AttackDef.Damage;
        attackInfo.FalloffPercentage = m_AttackDef.FalloffPercentage;
        attackInfo.Source = m_AttackDef.Source;
        m_AttackDef.GetAttackInfo(attackInfo, explosionLevel);
        return attackInfo;
    }
    public void ApplyBlastAOE(Vector3 vFrom, Vector3 vTo, int explosionLevel = 1)
    {
        // Without an attack definition no damage is applied at all.
        if (null == m_AttackDef)
        {
            return;
        }

        m_AttackInfo = GetAttackInfo(m_AttackDef, explosionLevel);

        Vector3 vDir = vTo - vFrom;
        Ray shootRay = new Ray(vFrom, vDir.normalized);
        RaycastHit shootHit;
        AttackableObject hitedObject = null;

        // The ray reaches twice the from-to distance along its direction; a hit supplies the
        // object passed to ApplyDamage, and a miss passes null.
        if (Physics.Raycast(shootRay, out shootHit, vDir.magnitude * 2.0f, m_iCollisionLayers))
        {
            hitedObject = Projectile.GetAttackable(shootHit.collider.gameObject);
        }

        // Damage is centred on this explosion's own position rather than the ray's hit point, with
        // an upward normal.
        m_AttackInfo.HitPos = this.transform.position;
        m_AttackInfo.HitNormal = Vector3.up;

        AttackableObjectManager.ApplyDamage(m_AttackInfo, hitedObject);
    }
}
