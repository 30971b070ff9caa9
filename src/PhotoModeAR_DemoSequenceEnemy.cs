/*
 * Enemy used by the demo sequence. It deactivates itself on Awake and waits until PlaySequence
 * activates it and triggers its animation. Explode spawns a pooled explosion, disables the listed
 * objects and starts a dissolve. Update advances the dissolve each frame and deactivates the enemy
 * when it completes.
 */
using UnityEngine;

public class PhotoModeAR_DemoSequenceEnemy : MonoBehaviour
{
    [SerializeField] private Animator m_animator;
    [SerializeField] private float m_explosionTime;
    [SerializeField] private GameObject m_explosion;
    [SerializeField] private Transform m_explosionSource;
    [SerializeField] private Renderer[] m_renderersToDissolve;
    [SerializeField] private GameObject[] m_objectsToDisableOnDeath;
    private bool m_dead = false;
    /// <summary>
    /// Runs from 1 down to 0 at 0.65 per second, so the dissolve lasts about 1.54 s. After 1 s the
    /// timer is 0.35 and _DissolveAmount is 0.65.
    /// </summary>
    private float m_dissolveTimer = 1;
    private AttackableObjectMaterials m_Materials;

    void Awake()
    {
        gameObject.SetActive(false);

		// Created before Awake finishes even though the object was just deactivated, so Update can
		// use it once Explode runs.
		m_Materials = new AttackableObjectMaterials();
        
        m_Materials.Init(m_renderersToDissolve, false);

    }

    void Update()
    {
        if (m_dead)
        {
            m_dissolveTimer = m_dissolveTimer - (Time.deltaTime * 0.65f);
            if (m_dissolveTimer <= 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                m_Materials.UseInstancedMaterials();
                m_Materials.SetShaderVariant("_Dissolve");
                m_Materials.SetFloat("_DissolveAmount", 1 - m_dissolveTimer);
            }
        }
    }

    public void PlaySequence ()
    {
        m_animator.SetTrigger("AR_DemoSequence");
        gameObject.SetActive(true);
    }

    public void Explode ()
    {
        m_dead = true;
        // The explosion source's local position, flattened to y = 0, is passed to the pool with
        // the enemy's parent as the parent.
        var pos = m_explosionSource.localPosition;
        pos.y = 0f;

        PTPoolManager.AllocFromPool(m_explosion, transform.parent, pos, Quaternion.identity);

        foreach (var obj in m_objectsToDisableOnDeath)
        {
            obj.SetActive(false);
        }
    }

    public Transform ExplosionSource
    {
        get
        {
            return m_explosionSource;
        }
    }
}
