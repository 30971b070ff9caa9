/*
 * Lazily created singleton over a static table that maps string IDs to template attacks. Get
 * copies a template into an AttackInfo the caller supplies. Every instance shares the same table.
 */
using UnityEngine;
using System.Collections.Generic;

public class AttackData
{
    private static AttackData s_Instance = null;
    private static Dictionary<string, AttackInfo> s_Data = new Dictionary<string, AttackInfo>();
    private static AttackInfo s_TempInfo = new AttackInfo();
    
    private AttackData()
    {
    }

    public static AttackData GetInstance()
    {
        if (s_Instance == null)
        {
            s_Instance = new AttackData();
        }
        return s_Instance;
    }

    /// <summary>
    /// Dictionary.Add throws if strID is already registered, so each ID can be added only once.
    /// Enemy attacks carry a Blockable flag, and player attacks keep the default false.
    /// </summary>
    void AddEnemyAttack(string strID, AttackType eType, float fBaseDamage, bool bBlockable, float fAoEPercentage = 0.0f, float fBlastRadius = 0.0f, float fFallOffPercentage = 0.0f)
    {
        AttackInfo atk = new AttackInfo(eType, AttackSource.Enemy, fBaseDamage);
        atk.Blockable = bBlockable;
        atk.BlastRadius = fBlastRadius;
        atk.AoEPercentage = fAoEPercentage;
        atk.FalloffPercentage = fFallOffPercentage;

        s_Data.Add(strID, atk);
    }

    void AddPlayerAttack(string strID, AttackType eType, float fBaseDamage, float fAoEPercentage = 0.0f, float fBlastRadius = 0.0f, float fFallOffPercentage = 0.0f)
    {
        AttackInfo atk = new AttackInfo(eType, AttackSource.Player, fBaseDamage);
        atk.BlastRadius = fBlastRadius;
        atk.AoEPercentage = fAoEPercentage;
        atk.FalloffPercentage = fFallOffPercentage;

        s_Data.Add(strID, atk);
    }

    public void Get(string strID, AttackInfo atk)
    {
        // On a miss, atk is left as it was and TryGetValue resets the shared s_TempInfo to null.
        if (s_Data.TryGetValue(strID, out s_TempInfo))
        {
            atk.CopyFrom(s_TempInfo);
        }
    }
}
