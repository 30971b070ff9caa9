/*
 * Adds enemy-specific melee data to MeleeAnimator: the sequence lists that choose which
 * MeleeSequence plays, the MeleeDef that supplies damage, and transforms used during melee. Init
 * copies the inspector arrays into private fields and lets a MeleeDef with a sequence override
 * replace the defaults. It then picks the intro sequence and caches the child named "Hips".
 * SelectNextSequence picks later sequences, and SwitchToMelee notifies any knight weapon handlers
 * before the base switch.
 */
using UnityEngine;
using System;

public class MeleeEnemy : MeleeAnimator
{
    public MeleeSequence[] DefaultSequences;
    public MeleeSequence[] AlternativeIntroSequences;
    public MeleeSequence[] JoustingSequences;
    public MeleeDef DefaultMeleeDefintion;
    [HideInInspector]
    public MeleeSequence CurrentSequence;
    
    public Transform WeaponTransform;
    public Transform ChestTransform;
    public Transform[] CustomTransform;

    /// <summary>
    /// Stays -1 until SetRequestedCameraIdx is called.
    /// </summary>
    private int m_iRequestedCameraIdx = -1;
    private bool m_bConfinedSpace = false;

    private MeleeSequence[] m_Sequences;
    private MeleeSequence[] m_AlternativeIntroSequences;
    private MeleeSequence[] m_JoustingSequences;
    private MeleeDef m_MeleeDef;
    private GameObject m_Hips;

    private AttackInfo m_AttackInfo = new AttackInfo();


    // Use this for initialization
    public void Init()
    {
        m_Sequences = DefaultSequences;
        m_AlternativeIntroSequences = AlternativeIntroSequences;
        m_JoustingSequences = JoustingSequences;
        // The MeleeDef is applied before the intro is chosen, so an override's sequences are used
        // for the intro.
        SetMeleeDef(DefaultMeleeDefintion);
        SetupIntroSequence(false);
        m_Hips = SceneUtil.FindChildGameObjectRecursive(gameObject, "Hips");
    }

    public void SetupIntroSequence(bool isJoustingMelee)
    {
        CurrentSequence = null;
        if (isJoustingMelee)
        {
            CurrentSequence = m_JoustingSequences[UnityEngine.Random.Range(0, m_JoustingSequences.Length)];
        }
        else if (m_AlternativeIntroSequences != null
            && m_AlternativeIntroSequences.Length > 0)
        {
            // Random.Range with integers excludes the upper bound, so with N alternatives 0..N is
            // drawn. With N = 2, the first default sequence and each alternative each have a 1 in
            // 3 chance.
            int selection = UnityEngine.Random.Range(0, m_AlternativeIntroSequences.Length + 1);
            if (selection == 0)
            {
                CurrentSequence = m_Sequences.Length > 0 ? m_Sequences[0] : null;
            }
            else
            {
                CurrentSequence = m_AlternativeIntroSequences[selection - 1];
            }
        }
        else
        {
            CurrentSequence = m_Sequences.Length > 0 ? m_Sequences[0] : null;

        }
    }

    public override void Awake()
    {
        base.Awake();
    }

    public override void Update()
    {
        base.Update();
    }

    public override void LateUpdate()
    {
        base.LateUpdate();
    }

    public float GetMeleeRange()
    {
        if(m_Sequences.Length < 1)
            return float.MaxValue;
        // For example, charge distances of 3 and 2 and an idle separation of 1 give a range of 6.
        float range = CurrentSequence.EnemyChargeDistance + CurrentSequence.PlayerChargeDistance + CurrentSequence.IdleSeparation;
        return range;
    }

    public float GetAttackDamage(int iEnemyLevel)
    {
        float fDamage = 0;
        // Fills the shared m_AttackInfo in place for the given level, then reads the damage from
        // it.
        m_MeleeDef.m_AttackDefiniton.GetAttackInfo( m_AttackInfo, iEnemyLevel);
        fDamage = m_AttackInfo.Damage;
        return fDamage;
    }

    public MeleeSequence SelectNextSequence()
    {
        // Default sequence is only ever played once.
        if (m_Sequences.Length < 2)
        {
            CurrentSequence = m_Sequences.Length > 0 ? m_Sequences[0] : null;
        }
        else
        {
            // Index 0 holds the intro, so later picks start at 1; with four sequences, index 1, 2
            // or 3 is chosen.
            CurrentSequence = m_Sequences[UnityEngine.Random.Range(1, m_Sequences.Length)];
        }
        return CurrentSequence;
    }

    public int GetRequestedCameraIdx()
    {
        return m_iRequestedCameraIdx;
    }

    public void SetRequestedCameraIdx(int idx)
    {
        m_iRequestedCameraIdx = idx;
    }

    public bool GetConfinedSpace()
    {
        return m_bConfinedSpace;
    }

    public void SetConfinedSpace(bool confined)
    {
        m_bConfinedSpace = confined;
    }
    public MeleeDef GetMeleeDef()
    {
        return m_MeleeDef;
    }

    public void SetMeleeDef(MeleeDef def)
    {
        // A null definition is ignored and the previous one is kept.
        if (def != null)
        {
            m_MeleeDef = def;
            if (m_MeleeDef.m_SequenceOverride != null && m_MeleeDef.m_SequenceOverride.Length > 0)
            {
                m_Sequences = m_MeleeDef.m_SequenceOverride;
                CurrentSequence = m_Sequences[0];
            }
        }
    }

    public Transform GetChestTransform()
    {
        return ChestTransform;
    }
    public Transform GetWeaponTransform()
    {
        return WeaponTransform;
    }
    public Transform GetCustomTransform(int index)
    {
        // An index past the end of the array returns null instead of throwing.
        if (CustomTransform.Length > index)
        {
            return CustomTransform[index];
        }
        return null;
    }
    public void ResetParticlesOnCameraCut()
    {
        AttackableLargeEnemy enemy = GetComponent<AttackableLargeEnemy>();
        if (enemy != null)
        {
            enemy.ResetParticlesOnMeleeCameraCut();
        }
    }

    public override Animation SwitchToMelee()
    {
        // Each weapon handler is told about the melee before the base class flushes and replaces
        // the Animation.
        BehaviourHandlerNPCKnightWeaponBase[] handler = GetComponents<BehaviourHandlerNPCKnightWeaponBase>();
        if (handler != null && handler.Length > 0)
        {
            foreach (BehaviourHandlerNPCKnightWeaponBase weapon in handler)
            {
                weapon.OnEnteredMelee();
            }
        }
        return base.SwitchToMelee();
    }
    public Transform GetHipsTransform()
    {
        // Null when no child named "Hips" was found during Init.
        if (null != m_Hips)
            return m_Hips.transform;
        return null;
    }
}
