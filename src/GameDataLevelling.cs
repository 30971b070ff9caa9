/*
 * Precomputes per-level scaling tables for the player, items and enemies once, in the constructor,
 * and hands out entries by level number. Player entries pair a hand-written XP-to-next-level table
 * with values that grow geometrically per level: HP and damage scales, stat budgets, and
 * stat-to-percentage factors that shrink as levels rise. Enemy entries are built the same way for
 * HP, damage and XP rewards. The getters clamp the requested level to a cap and convert it to a
 * zero-based index, so an out-of-range level returns the nearest end of the table rather than
 * throwing.
 */
using UnityEngine;

public class GameDataLevelling
{
    /// <summary>
    /// Exposed only through GetMaxRealisticGearScore; no calculation in this class reads it.
    /// </summary>
    private const int k_iMaxRealisticGearScore          = 4999;

    /// <summary>
    /// Player lookups clamp to 55 and item lookups to 62. Both read the same player table, but
    /// items can reach seven levels further.
    /// </summary>
    private const int k_iPlayerLevelCap                 = 55;
    private const int k_iItemLevelCap                   = 62;    

    // These numbers set the max level at which enemies will approach double the player's HP and damage.
    private const int k_iEnemyLevelCap                  = 60;   
    /// <summary>
    /// Every player level gets the same base crit chance of 0.05 and crit damage of 0.5; the
    /// constructor copies these unchanged into each entry.
    /// </summary>
    private const float k_fPlayerBaseCritChance         = 0.05f;
    private const float k_fPlayerBaseCritDamage         = 0.5f;

    /// <summary>
    /// Returned as-is by GetPlayerBaseHP; the per-level fBaseHPScale values are separate factors
    /// that start at 1.0.
    /// </summary>
    private const float k_fPlayerBaseHP             = 1000.0f;

    /// <summary>
    /// Growth factors are applied once per table step, so player level n gets 1.063045^(n-1):
    /// 1.063045 at level 2 and about 1.130 at level 3. Enemy values grow by 1.07525 per level
    /// instead.
    /// </summary>
    private const float k_fPlayerBaseHPScalePerLevel        = 1.063045f;
    private const float k_fPlayerBaseDamageScalePerLevel    = 1.063045f;
    private const float k_fEnemyHPScalePerLevel             = 1.075250f;
    private const float k_fEnemyDamageScalePerLevel         = 1.075250f;
    private const float k_fKillXPScalePerLevel              = 1.075250f;
    private const float k_fMissionXPScalePerLevel           = 1.075250f;

    /// <summary>
    /// Item stat budgets start at 10 at level 1 and grow by the same factor as player HP, so level
    /// 2 gets about 10.63.
    /// </summary>
    private const float k_fStatBudgetAtLv1          = 10.0f; 
    private const float k_fPVPStatBudgetAtLv1       = 10.0f; 
    private const float k_fStatBudgetScalePerLevel  = 1.063045f;
    private const float k_fPVPStatBudgetScalePerLevel  = 1.063045f;
    /// <summary>
    /// Each level's divisor is 1.039^(n-1), so the percentage gained per stat point falls as the
    /// level rises.
    /// </summary>
    private const float k_fStatPerPercentScalePerLevel  = 1.039f;

    /// <summary>
    /// The constructor turns these coefficients into per-point fractions. Strength at level 1 gives
    /// 0.75 * 0.01 = 0.0075 per point; at level 2 it gives 0.75 / 1.039 * 0.01, about 0.00722.
    /// </summary>
    private const float k_fStrengthCoefficient = 0.75f;
    private const float k_fToughnessCoefficient = 0.75f;
    private const float k_fCritChanceCoefficient = 0.5f;
    private const float k_fCritRatingCoefficient = 1.0f;
    private const float k_fGlobalItemEffectCoefficient = 1.0f;
    private const float k_fPlayerFuryBuildupMultCoefficient = 0.5f;
    private const float k_fOpponentFuryBuildupResistToPercentage = 0.5f;
    private const float k_fPlayerDmgOnOpponentMultToPercentage = 0.5f;
    private const float k_fOpponentDmgOnPlayerResistToPercentage = 0.5f;

    /// <summary>
    /// Sized to the enemy cap in the constructor and indexed by level minus one.
    /// </summary>
    private EnemyLevelScaling[] m_aEnemyScaling;
    /// <summary>
    /// One entry per level, each built with the XP needed to reach the next level; the constructor
    /// fills every other field. The array length, not a cap constant, decides how many player
    /// entries are computed.
    /// </summary>
    private PlayerLevelScaling[] m_aPlayerScaling = {
                                                        new PlayerLevelScaling(500),         // Lv. 1
                                                        new PlayerLevelScaling(740),         // Lv. 2
                                                        new PlayerLevelScaling(1010),        // Lv. 3
                                                        new PlayerLevelScaling(1240),        // Lv. 4
                                                        new PlayerLevelScaling(1860),        // Lv. 5
                                                        new PlayerLevelScaling(2860),        // Lv. 6
                                                        new PlayerLevelScaling(3590),        // Lv. 7
                                                        new PlayerLevelScaling(4410),        // Lv. 8
                                                        new PlayerLevelScaling(5330),        // Lv. 9
                                                        new PlayerLevelScaling(6360),        // Lv. 10
                                                        new PlayerLevelScaling(8730),        // Lv. 11
                                                        new PlayerLevelScaling(10240),       // Lv. 12
                                                        new PlayerLevelScaling(11930),       // Lv. 13
                                                        new PlayerLevelScaling(13810),       // Lv. 14
                                                        new PlayerLevelScaling(15910),       // Lv. 15
                                                        new PlayerLevelScaling(17680),       // Lv. 16
                                                        new PlayerLevelScaling(19620),       // Lv. 17
                                                        new PlayerLevelScaling(24250),       // Lv. 18
                                                        new PlayerLevelScaling(26860),       // Lv. 19
                                                        new PlayerLevelScaling(29730),       // Lv. 20
                                                        new PlayerLevelScaling(32430),       // Lv. 21
                                                        new PlayerLevelScaling(35360),       // Lv. 22
                                                        new PlayerLevelScaling(38550),       // Lv. 23
                                                        new PlayerLevelScaling(42010),       // Lv. 24
                                                        new PlayerLevelScaling(45780),       // Lv. 25
                                                        new PlayerLevelScaling(49890),       // Lv. 26
                                                        new PlayerLevelScaling(59930),       // Lv. 27
                                                        new PlayerLevelScaling(65280),       // Lv. 28
                                                        new PlayerLevelScaling(71090),       // Lv. 29
                                                        new PlayerLevelScaling(77410),       // Lv. 30
                                                        new PlayerLevelScaling(83750),       // Lv. 31
                                                        new PlayerLevelScaling(90610),       // Lv. 32
                                                        new PlayerLevelScaling(99480),       // Lv. 33
                                                        new PlayerLevelScaling(107630),      // Lv. 34
                                                        new PlayerLevelScaling(116430),      // Lv. 35
                                                        new PlayerLevelScaling(110780),      // Lv. 36
                                                        new PlayerLevelScaling(125950),      // Lv. 37
                                                        new PlayerLevelScaling(141930),      // Lv. 38
                                                        new PlayerLevelScaling(153530),      // Lv. 39
                                                        new PlayerLevelScaling(166060),      // Lv. 40
                                                        new PlayerLevelScaling(179610),      // Lv. 41
                                                        new PlayerLevelScaling(194270),      // Lv. 42
                                                        new PlayerLevelScaling(210110),      // Lv. 43
                                                        new PlayerLevelScaling(227230),      // Lv. 44
                                                        new PlayerLevelScaling(245740),      // Lv. 45
                                                        new PlayerLevelScaling(290870),      // Lv. 46
                                                        new PlayerLevelScaling(330130),      // Lv. 47
                                                        new PlayerLevelScaling(373660),      // Lv. 48
                                                        new PlayerLevelScaling(421860),      // Lv. 49
                                                        new PlayerLevelScaling(475210),      // Lv. 50
                                                        new PlayerLevelScaling(557420),      // Lv. 51
                                                        new PlayerLevelScaling(649310),      // Lv. 52
                                                        new PlayerLevelScaling(751880),      // Lv. 53
                                                        new PlayerLevelScaling(886200),      // Lv. 54
                                                        new PlayerLevelScaling(993480),      // Lv. 55
                                                        new PlayerLevelScaling(1135000),     // Lv. 56
                                                        new PlayerLevelScaling(1292200),     // Lv. 57
                                                        new PlayerLevelScaling(1466620),     // Lv. 58
                                                        new PlayerLevelScaling(1659990),     // Lv. 59
                                                        new PlayerLevelScaling(1874140),     // Lv. 60
                                                        new PlayerLevelScaling(2111130),     // Lv. 61
                                                        new PlayerLevelScaling(2373180),     // Lv. 62
                                                        new PlayerLevelScaling(2662710),     // Lv. 63
                                                        new PlayerLevelScaling(2982370),     // Lv. 64
                                                        new PlayerLevelScaling(3335060),     // Lv. 65
                                                        new PlayerLevelScaling(3723950),     // Lv. 66
                                                        new PlayerLevelScaling(4152480),     // Lv. 67
                                                        new PlayerLevelScaling(4624410),     // Lv. 68
                                                        new PlayerLevelScaling(5143860),     // Lv. 69
                                                        new PlayerLevelScaling(0)            // Lv. 70
                                                        };

    public GameDataLevelling()
    {  
        // Create player level scales
        float fPlayerHPScale        = 1.0f;
        float fPlayerDamageScale    = 1.0f; 
        float fStatToPercentage     = 1.0f;
        float fCurrentStatBudget    = k_fStatBudgetAtLv1;
        float fPVPCurrentStatBudget = k_fPVPStatBudgetAtLv1;

        // Each pass writes the running values into entry i and only then advances them. So entry 0
        // holds the level-1 starting values, and entry i holds them multiplied by the growth
        // factor i times.
        for (int i = 0; i < m_aPlayerScaling.Length; i++)
        {
            m_aPlayerScaling[i].fBaseHPScale = fPlayerHPScale;
            m_aPlayerScaling[i].fBaseDamageScale = fPlayerDamageScale;
            m_aPlayerScaling[i].fBaseCritChance = k_fPlayerBaseCritChance;
            m_aPlayerScaling[i].fBaseCritDamage = k_fPlayerBaseCritDamage;
            // Cumulative XP is a running sum of earlier entries' XP-to-level: 0 at level 1, 500 at
            // level 2, 500 + 740 = 1240 at level 3, and 1240 + 1010 = 2250 at level 4. Each step
            // reads entry i-1, which the ascending loop has already filled.
            if (i == 0)
            {
                m_aPlayerScaling[i].iCumulativeXPToThisLevel = 0;
            }
            else
            {
                m_aPlayerScaling[i].iCumulativeXPToThisLevel = m_aPlayerScaling[i-1].iCumulativeXPToThisLevel + m_aPlayerScaling[i-1].iXPToLevel;
            }

            // Dividing by the growing fStatToPercentage makes each stat point worth less at higher
            // levels, and the 0.01 turns the coefficient into a fraction.
            m_aPlayerScaling[i].fStrengthToPercentage = (k_fStrengthCoefficient / fStatToPercentage) * 0.01f;
            m_aPlayerScaling[i].fToughnessToPercentage = (k_fToughnessCoefficient / fStatToPercentage) * 0.01f;
            m_aPlayerScaling[i].fCritChanceToPercentage = (k_fCritChanceCoefficient / fStatToPercentage) * 0.01f; 
            m_aPlayerScaling[i].fCritDamageToPercentage = (k_fCritRatingCoefficient / fStatToPercentage) * 0.01f;
            m_aPlayerScaling[i].fItemEffectToPercentage = (k_fGlobalItemEffectCoefficient / fStatToPercentage) * 0.01f;
            m_aPlayerScaling[i].fPlayerFuryBuildupMultToPercentage = ( k_fPlayerFuryBuildupMultCoefficient / fStatToPercentage ) * 0.01f;
            m_aPlayerScaling[i].fOpponentFuryBuildupResistToPercentage = ( k_fOpponentFuryBuildupResistToPercentage / fStatToPercentage ) * 0.01f;
            m_aPlayerScaling[i].fPlayerDmgOnOpponentMultToPercentage = ( k_fPlayerDmgOnOpponentMultToPercentage / fStatToPercentage ) * 0.01f;
            m_aPlayerScaling[i].fOpponentDmgOnPlayerResistToPercentage = ( k_fOpponentDmgOnPlayerResistToPercentage / fStatToPercentage ) * 0.01f;
            m_aPlayerScaling[i].fItemBudget = fCurrentStatBudget;
            m_aPlayerScaling[i].fItemPVPBudget = fPVPCurrentStatBudget;

            // Advancing after the writes rather than before keeps level 1 at exactly 1.0 and at
            // the base budgets.
            fPlayerHPScale      *= k_fPlayerBaseHPScalePerLevel;
            fPlayerDamageScale  *= k_fPlayerBaseDamageScalePerLevel;
            fStatToPercentage   *= k_fStatPerPercentScalePerLevel;
            fCurrentStatBudget  *= k_fStatBudgetScalePerLevel;
            fPVPCurrentStatBudget  *= k_fPVPStatBudgetScalePerLevel;
        }

        // Create enemy Level scales
        m_aEnemyScaling = new EnemyLevelScaling[k_iEnemyLevelCap];
        
        // Enemy values start at 1.0 for level 1: level 2 holds 1.07525 and level 10 about 1.92.
        // Because the enemy factor outgrows the player's 1.063045, the enemy-to-player HP ratio
        // climbs from 1.0 at level 1 to about 1.96 at level 60.
        float fHPScale          = 1.0f;
        float fDamageScale      = 1.0f; 
        float fKillXPScale        = 1.0f;
        float fMissionXPScale        = 1.0f;

        for (int i = 0; i < k_iEnemyLevelCap; i++)
        {
            // Unlike the player table, enemy entries are created here rather than in an
            // initializer, one per level up to the cap.
            m_aEnemyScaling[i] = new EnemyLevelScaling();
            m_aEnemyScaling[i].fDamageScale = fDamageScale;
            m_aEnemyScaling[i].fHPScale = fHPScale;
            m_aEnemyScaling[i].fKillXPScale = fKillXPScale;
            m_aEnemyScaling[i].fMissionXPScale = fMissionXPScale;

            fDamageScale        *= k_fEnemyDamageScalePerLevel;
            fHPScale            *= k_fEnemyHPScalePerLevel;
            fKillXPScale        *= k_fKillXPScalePerLevel;
            fMissionXPScale     *= k_fMissionXPScalePerLevel;
        }
    }

    public PlayerLevelScaling GetPlayerScalingData(int iLevel, bool doAssertForLevelCap = true)
    {
        if (doAssertForLevelCap)
        {
        }

        // Clamping to 1..55 and then subtracting one means level 0 or below returns the level-1
        // entry, and level 80 returns level 55's. Callers get the table's own object, so changing
        // its fields affects every later lookup.
        iLevel = Mathf.Clamp(iLevel, 1, k_iPlayerLevelCap);
        return m_aPlayerScaling[iLevel - 1];
    }

    public PlayerLevelScaling GetItemScalingData(int iLevel)
    {
        // Items use the player table but clamp to 62, reaching at most index 61.
        iLevel = Mathf.Clamp(iLevel, 1, k_iItemLevelCap);
        return m_aPlayerScaling[iLevel - 1];
    }

    public EnemyLevelScaling GetEnemyScalingData(int iLevel)
    {
        // Clamps to 1..60, matching the array size set in the constructor, so any int maps to a
        // valid index.
        iLevel = Mathf.Clamp(iLevel, 1, k_iEnemyLevelCap);
        return m_aEnemyScaling[iLevel - 1];
    }

    public float GetPlayerBaseHP()
    {
        return k_fPlayerBaseHP;
    }

    /// <summary>
    /// Static because the caps are constants and need none of the built tables.
    /// </summary>
    public static int GetPlayerLevelCap()
    {
        return k_iPlayerLevelCap;
    }

    public static int GetMaxRealisticGearScore()
    {
        return k_iMaxRealisticGearScore;
    }

    public static int GetItemLevelCap()
    {
        return k_iItemLevelCap;
    }
}

/// <summary>
/// This constructor sets only iXPToLevel; every other field is written by the GameDataLevelling
/// constructor.
/// </summary>
public class PlayerLevelScaling
{
    public float fBaseHPScale;
    public float fBaseCritChance;
    public float fBaseCritDamage;
    public float fBaseDamageScale;
    public float fStrengthToPercentage;
    public float fToughnessToPercentage;
    public float fCritChanceToPercentage;
    public float fCritDamageToPercentage;
    public float fItemEffectToPercentage;
    public float fPlayerFuryBuildupMultToPercentage;
    public float fOpponentFuryBuildupResistToPercentage;
    public float fPlayerDmgOnOpponentMultToPercentage;
    public float fOpponentDmgOnPlayerResistToPercentage;
    public float fItemBudget;
    public float fItemPVPBudget;
    /// <summary>
    /// XP needed to go from this level to the next, taken from the table. iCumulativeXPToThisLevel
    /// is the total of all earlier entries' values.
    /// </summary>
    public int iXPToLevel;
    public int iCumulativeXPToThisLevel;

    public PlayerLevelScaling(int iXPToLevel)
    {
        this.iXPToLevel = iXPToLevel;
    }
}

/// <summary>
/// Plain holder for one enemy level's multipliers, all written by the GameDataLevelling
/// constructor.
/// </summary>
public class EnemyLevelScaling
{
    public float fHPScale;
    public float fDamageScale;
    public float fKillXPScale;
    public float fMissionXPScale;

    public EnemyLevelScaling()
    {}
}
