/*
 * Runs the AR photo-mode demo cinematic. Play swaps the player to action-sequence weapons and
 * builds a fresh spawnables root under this object. It instantiates the enemy prefab beneath that
 * root, starts the sequence on the enemy, the player wargear and this Animator, and marks the demo
 * as playing. LateUpdate ends the run once m_demoSequenceActive drops while m_isPlaying is set; it
 * then resets and restores normal weapons. It also copies changes of m_chainSwordActive onto the
 * player's melee weapon. A static Instance gives the audio, VFX and button components access.
 */
using UnityEngine;

public class PhotoModeAR_DemoSequence : MonoBehaviour
{
    [SerializeField] private GameObject m_enemyPrefab;
    /// <summary>
    /// Nothing in this class clears this during playback, yet LateUpdate treats its drop to false
    /// as the end of the sequence. Being a serialized field, it can be driven by animation clips on
    /// this object's Animator.
    /// </summary>
    [SerializeField, HideInInspector] private bool m_demoSequenceActive = false;
    /// <summary>
    /// Read every LateUpdate and applied to the sword only when it differs from m_chainSwordOn.
    /// </summary>
    [SerializeField, HideInInspector] private bool m_chainSwordActive = false;
    [SerializeField] private PhotoModeAR m_photoModeAr;

    /// <summary>
    /// Set by Awake, so the most recently awakened component wins. Cleared in OnDestroy so
    /// IsPlaying returns false once the object is gone.
    /// </summary>
    private static PhotoModeAR_DemoSequence s_instance = null;

    private bool m_isPlaying = false;
    private PhotoModeAR_DemoSequenceEnemy m_enemy;
    private GameObject m_spawnablesRoot;
    private Animator m_animator;

    private bool m_chainSwordOn = false;
    private PhotoModeAR_DemoSequenceSpawnVFX[] m_vfxSpawners;

    void Awake()
    {
        s_instance = this;    
        m_animator = GetComponent<Animator>();
        m_vfxSpawners = GetComponentsInChildren<PhotoModeAR_DemoSequenceSpawnVFX>();
        // Starts the object inactive with the Animator frozen. It only becomes active through
        // Play.
        ResetDemoSequence();
    }

    private void OnDestroy()
    {
        s_instance = null;
    }

    void OnDisable()
    {
        ResetDemoSequence();
    }

    /// <summary>
    /// Stops playback, deactivates this object, sets Animator speed to 0, turns the sword off and
    /// destroys the spawnables root. Destroying the root also removes the enemy and every tracer
    /// and impact parented under it.
    /// </summary>
    public void ResetDemoSequence ()
    {
        m_isPlaying = false;
        m_demoSequenceActive = false;
        gameObject.SetActive(false);
        m_animator.speed = 0;
        SetChainSwordActive(false);

        if (m_spawnablesRoot != null)
        {
            Destroy(m_spawnablesRoot);
            m_spawnablesRoot = null;
        }
    }

    public void Play ()
    {
        m_photoModeAr.SetActionSequenceWeapons();
        // Clears any previous run first, so calling Play again mid-sequence starts over with a new
        // root and enemy.
        ResetDemoSequence();

        m_spawnablesRoot = new GameObject("DemoSequence_Spawnables");
        ResetTransform(m_spawnablesRoot.transform);
        // worldPositionStays is false, so the identity local transform set above is kept relative
        // to this object.
        m_spawnablesRoot.transform.SetParent(transform, false);
        var ob = GameObject.Instantiate(m_enemyPrefab);
        m_enemy = ob.GetComponent<PhotoModeAR_DemoSequenceEnemy>();
        ResetTransform(m_enemy.transform);
        m_enemy.transform.SetParent(m_spawnablesRoot.transform, false);
        m_enemy.PlaySequence();
        WargearManagers.Get(KnightInstance.Player).PlayARDemoSequence();
        gameObject.SetActive(true);
        m_animator.SetTrigger("AR_DemoSequence");
        m_animator.speed = 1;
        m_isPlaying = true;
        m_demoSequenceActive = true;
    }

    private void ResetTransform(Transform t)
    {
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

    /// <summary>
    /// m_isPlaying is set only by Play; this is what turns the animation-driven flag into a
    /// one-time end of the run.
    /// </summary>
    public void LateUpdate()
    {
        if (m_isPlaying && !m_demoSequenceActive)
        {
            // Sequence finished
            ResetDemoSequence();
            m_photoModeAr.RestoreNormalWeapons();
            m_isPlaying = false;
        }

        if (m_chainSwordOn != m_chainSwordActive)
        {
            m_chainSwordOn = m_chainSwordActive;
            SetChainSwordActive(m_chainSwordActive);
        }
    }

    /// <summary>
    /// Acts on the first PlayerMeleeWeapon found under the player's knight root. It does nothing if
    /// there is no root or no weapon.
    /// </summary>
    private void SetChainSwordActive(bool on)
    {
        WargearManager wargear = WargearManagers.Get(KnightInstance.Player);

        if (wargear.GetKnightRoot() != null)
        {
            var sword = wargear.GetKnightRoot().GetComponentInChildren<PlayerMeleeWeapon>();
            if (sword != null)
            {
                sword.SetActive(on, 0);
            }
        }
    }

    public static PhotoModeAR_DemoSequence Instance
    {
        get
        {
            return s_instance;
        }
    }

    public Transform EnemyAudioTransform
    {
        get
        {
            // Null until Play has spawned the enemy.
            return m_enemy != null ? m_enemy.ExplosionSource : null;
        }
    }

    public Transform GetSpawnablesRoot()
    {
        // Requires Play to have created the root; after ResetDemoSequence the field is null.
        return m_spawnablesRoot.transform;
    }

    /// <summary>
    /// Static, so callers can query it even when no demo sequence object exists.
    /// </summary>
    public static bool IsPlaying()
    {
        if (Instance == null)
        {
            return false;
        }

        return Instance.m_isPlaying;
    }

    public void BlowUpEnemy()
    {
        m_enemy.Explode();
    }

    /// <summary>
    /// Matches ids case-insensitively and triggers every matching spawner, not just the first.
    /// Enemy-sourced effects search the enemy object; all others search the player's knight root.
    /// </summary>
    public void VFX(string id)
    {
        foreach (var spawner in m_vfxSpawners)
        {
            if (id.ToLower() == spawner.m_id.ToLower())
            {
                if (spawner.m_source == PhotoModeAR_DemoSequenceSpawnVFX.Source.Enemy)
                {
                    spawner.Trigger(m_spawnablesRoot.transform, m_enemy.gameObject);
                }
                else
                {
                    spawner.Trigger(m_spawnablesRoot.transform, WargearManagers.Get(KnightInstance.Player).GetKnightRoot()); ;
                }
            }
        }
    }
}
