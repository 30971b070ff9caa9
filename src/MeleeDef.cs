/*
 * Holds one enemy's melee tuning as a ScriptableObject asset: the attack whose damage
 * MeleeEnemy.GetAttackDamage reads, optional sequences that replace the enemy's defaults in
 * SetMeleeDef, damage scales, and multiplier tables.
 */
using UnityEngine;

public class MeleeDef : ScriptableObject
{
    public AttackDef m_AttackDefiniton;
    public bool m_PauseForFirstAction = false;
    public MeleeSequence[] m_SequenceOverride = null;
    public float m_WeaponDamageThreshold = 250.0f;
    public float m_WeaponDamageScaleHardest = 0.5f;
    public float m_WeaponDamageScaleEasiest = 5;
    public float m_MaxAnimSkip = 1;

    public float m_OverallTimeScale         = 1.0f;

    public float m_ChargeDamageMultiplier   = 2; 

    public float[] m_PlayerDamageMultipliers = {1,1.5f,3f, 5f, 10};
    public float[] m_EnemyDamageMultipliers = { 1, 2, 5f, 20f, 50f, 100 };
    public bool m_PauseInCritZone = true; 
}
