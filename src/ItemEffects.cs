/*
 * Keeps one shared table of item effects, each linking an effect type to a one-letter stat ID, a
 * trigger, a proc chance, a duration, a cooldown, a stat scale and a roll weight. RecalcStats must
 * run after the equipment changes. It sums each effect's strength from the equipped items' stats
 * plus the wargear customisation bonus. Gameplay code then calls OnTriggerEvent to roll triggered
 * effects, Process each frame to run down their timers, and GetItemEffectPercentage to read the
 * strength currently in force. The other helpers pick random effects by weight, map stat IDs to
 * types, and convert between raw stat values and stored effect values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemEffects
{
    /// <summary>
    /// Created on the first GetInstance call and returned by every later call.
    /// </summary>
    private static ItemEffects s_Instance = null;
    // list all the potential effects here
    public ItemEffect[] m_effects = new ItemEffect[9] 
                                    {new ItemEffect(EItemEffectType.IncreaseItemDropRate,       'L', EItemEffectTrigger.AlwaysOn,   0.0f, 0.0f,     0.0f, 1.25f, 0.8f, "STR_ITEMEFFECT_INCREASELOOTDROPRATE"),
                                    new ItemEffect(EItemEffectType.IncreaseResourceDropRate,    'R', EItemEffectTrigger.AlwaysOn,   0.0f, 0.0f,     0.0f, 1.25f, 1f, "STR_ITEMEFFECT_INCREASERESOURCEDROPRATE"),
                                    new ItemEffect(EItemEffectType.IncreaseShieldRechargeRate,  'S', EItemEffectTrigger.AlwaysOn,   0.0f, 0.0f,     0.0f, 1.25f, 1.2f, "STR_ITEMEFFECT_INCREASESHIELDRECHARGERATE"),
                                    new ItemEffect(EItemEffectType.BonusDamageVsOrks,           'O', EItemEffectTrigger.AlwaysOn,   0.0f, 0.0f,     0.0f, 1.25f, 0.9f, "STR_ITEMEFFECT_BONUSDAMAGEVSORKS"),
                                    new ItemEffect(EItemEffectType.BonusDamageVsChaos,          'C', EItemEffectTrigger.AlwaysOn,   0.0f, 0.0f,     0.0f, 1.25f, 0.9f, "STR_ITEMEFFECT_BONUSDAMAGEVSCHAOS"),
                                    new ItemEffect(EItemEffectType.HealthGainOnKill,            'H', EItemEffectTrigger.OnKill,     0.1f, 2.0f,     10.0f, 1f, 0.7f, "STR_ITEMEFFECT_HEALTHGAINONKILL"),
                                    new ItemEffect(EItemEffectType.DamageReduction,             'A', EItemEffectTrigger.OnBlock,    0.5f, 5.0f,     10.0f, 1f, 1.2f, "STR_ITEMEFFECT_DAMAGEREDUCTION"),
                                    new ItemEffect(EItemEffectType.DamageIncrease,              'D', EItemEffectTrigger.OnKill,     0.2f, 3.0f,     9.0f, 1f, 1f, "STR_ITEMEFFECT_DAMAGEINCREASE"),
                                    new ItemEffect(EItemEffectType.QuestorisDamageIncrease,     'Q', EItemEffectTrigger.OnKill,     0.2f, 5.0f,     9.0f, 1f, 1f, "STR_ITEMEFFECT_DAMAGEINCREASE")
};

    public ItemEffects()
    {

    }

    /// <summary>
    /// Advances every effect's duration and cooldown timers by the elapsed time; always-on effects
    /// ignore it.
    /// </summary>
    public void Process(float timeStep)
    {
        for (int i = 0; i < m_effects.Length; i++)
        {
            m_effects[i].Process(timeStep);
        }
    }

    /// <summary>
    /// The customisation bonus is fetched once here and passed to each effect, which applies it
    /// only if its own type matches.
    /// </summary>
    public void RecalcStats(List<InventoryItem> equippedItems)
    { 
        EItemEffectType customisationBonusType;
        float customisationBonusPercent;
        string customisationDisplayName;
        GameData.GetInstance().GetWargearData().GetCustomisationBonus(out customisationBonusType, out customisationBonusPercent, out customisationDisplayName );
        for (int i = 0; i < m_effects.Length; i++)
        {
            m_effects[i].RecalcStats(equippedItems, customisationBonusType, customisationBonusPercent);
        }
    }

    /// <summary>
    /// Each matching effect rolls its own chance independently, so one event can start several
    /// effects that share this trigger at once.
    /// </summary>
    public void OnTriggerEvent(EItemEffectTrigger trigger)
    {
        for (int i = 0; i < m_effects.Length; i++)
        {
            if (m_effects[i].GetTrigger() == trigger)
            {
                m_effects[i].OnTriggerEvent();
            }
        }
    }

    /// <summary>
    /// Returns the active strength as a fraction (0.05 for 5%), or 0 for None or for a triggered
    /// effect that is not currently running.
    /// </summary>
    public float GetItemEffectPercentage(EItemEffectType effectType)
    {
        ItemEffect itemEffect = GetEffect(effectType);
        if (itemEffect != null)
        {
            return itemEffect.GetActivePercentage();
        }
        return 0;
    }

    public static ItemEffects GetInstance()
    {
        if (s_Instance == null)
        {
            s_Instance = new ItemEffects();
        }
        return s_Instance;
    }

    /// <summary>
    /// Indexes the table directly by the enum's integer value, so the table entries must stay in
    /// the same order as the enum's effect values.
    /// </summary>
    public ItemEffect GetEffect(EItemEffectType effectType)
    {
        if (effectType == EItemEffectType.None)
        {
            return null;
        }

        return m_effects[(int)effectType];       
    }

    /// <summary>
    /// effectValue uses units where 10000 equals 100%, so 1500 times 0.01 gives 15 for the text.
    /// Timed effects also pass their duration as a second format argument.
    /// </summary>
    public string GetFormattedEffectString(EItemEffectType effectType, float effectValue)
    {
        ItemEffect itemEffect = GetEffect(effectType);
        if (itemEffect != null)
        {
            float value = effectValue * 0.01f;

            if (itemEffect.GetDuration() <= 0)
            {
                return string.Format(GameText.Get(itemEffect.GetDescTextID(),false), (int)value);
            }
            else
            {
                return string.Format(GameText.Get(itemEffect.GetDescTextID(), false), (int)value, itemEffect.GetDuration());
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Weighted pick by rarity. The table's weights sum to 8.7, and a roll of 2.5 passes L (0 to
    /// 0.8) and R (0.8 to 1.8) and lands in S (1.8 to 3.0). Both bounds are inclusive, so a roll
    /// exactly on a boundary goes to the earlier effect.
    /// </summary>
    public EItemEffectType GetRandomEffect()
    {
        float randomNumber = 0;

        for (int i = 0; i < m_effects.Length; i++)
        {
            randomNumber += m_effects[i].GetStatRarity();
        }

        float randValue = UnityEngine.Random.Range(0,randomNumber);        

        float currentPosition = 0;

        for (int i = 0; i < m_effects.Length; i++)
        {
            float area1Start = currentPosition;
            float area1End = currentPosition + m_effects[i].GetStatRarity();

            if (randValue >= area1Start && randValue <= area1End)
            {
                return m_effects[i].GetEffectType();
            }

            currentPosition = area1End;           
        }

        return EItemEffectType.None;
    }

    /// <summary>
    /// Linear search that returns the first effect with this stat ID, or None when no entry uses
    /// it.
    /// </summary>
    public EItemEffectType GetEffectFromStatID(char cID)
    {
        for (int i = 0; i < m_effects.Length; i++)
        {
            if (m_effects[i].GetStatID()  == cID)
            {
                return m_effects[i].GetEffectType();
            }
        }

        return EItemEffectType.None;
    }

    /// <summary>
    /// Scales a raw stat by the level's conversion factor, multiplies by 10000 to reach stored
    /// effect units, and then applies the effect's stat scale. For None, no stat scale is applied.
    /// </summary>
    public float StatValueToEffectChance(float statValue, int level, EItemEffectType effectType)
    {
        PlayerLevelScaling levelData = GameData.GetInstance().GetLevellingData().GetItemScalingData(level);
        float effectValue = statValue * levelData.fItemEffectToPercentage * 10000; 

        ItemEffect itemEffect = GetEffect(effectType);
        if (itemEffect != null)
        {
            effectValue *= itemEffect.GetStatScale();
        }

        return effectValue;
    }

    public float EffectChanceToStatValue(float effectChance, int level, EItemEffectType effectType)
    {
        PlayerLevelScaling levelData = GameData.GetInstance().GetLevellingData().GetItemScalingData(level);
        // Reverses StatValueToEffectChance with the same factor and stat scale, so a value
        // converted there and back at the same level and type comes out unchanged.
        float statValue = effectChance / (levelData.fItemEffectToPercentage * 10000);

        ItemEffect itemEffect = GetEffect(effectType);
        if (itemEffect != null)
        {
            statValue /= itemEffect.GetStatScale();
        }

        return statValue;
    }
}

/// <summary>
/// Holds one effect's fixed settings, plus its computed strength and the two timers that gate
/// triggered activation.
/// </summary>
public class ItemEffect
{
    private EItemEffectType         m_effectType;
    private char                    m_statID;
    private EItemEffectTrigger      m_trigger;
    private float                   m_chance;
    private float                   m_duration;
    private float                   m_cooldown;
    private float                   m_statScale;
    private float                   m_statRarity;
    private string                  m_descTextID;
    
    /// <summary>
    /// Total is what the equipment grants. Active is what is in force now: it equals the total for
    /// always-on effects, and for triggered ones only while the timer runs.
    /// </summary>
    private float                   m_totalStatPercentage;
    private float                   m_activeStatPercentage;

    /// <summary>
    /// m_timer counts down the remaining active time and m_cooldownTimer the wait before another
    /// trigger; both start together when the effect fires.
    /// </summary>
    private float                   m_timer;
    private float                   m_cooldownTimer;

    public ItemEffect(EItemEffectType effectType, char statID, EItemEffectTrigger trigger, float chance, float duration, float cooldown, float statScale, float statRarity, string descTextID)
    {
        m_effectType = effectType;
        m_trigger = trigger;
        m_chance = chance;
        m_duration = duration;
        m_cooldown = cooldown;
        m_statRarity = statRarity;
        m_statScale = statScale;
        m_statID = statID;
        m_descTextID = descTextID;
    }

    /// <summary>
    /// Also resets both timers, so recalculating mid-effect ends any running triggered effect until
    /// it fires again. An item with m_fEffectValue 500 adds 0.05, and a customisation bonus of 10
    /// adds 0.1.
    /// </summary>
    public void RecalcStats(List<InventoryItem> equippedItems, EItemEffectType customisationBonusType, float customisationBonusPercent)
    {
        m_totalStatPercentage = 0;
        m_activeStatPercentage = 0;

        m_timer = 0;
        m_cooldownTimer = 0;

        if (m_effectType == customisationBonusType)
        {
            m_totalStatPercentage += customisationBonusPercent * 0.01f;
        }

        foreach (InventoryItem item in equippedItems)
        {
            ItemStats itemStats = item.GetStats();
            if (itemStats != null)
            {
                if (itemStats.m_eEffectType == m_effectType)
                {
                    m_totalStatPercentage += (itemStats.m_fEffectValue / 10000f);
                }    
            }
        }

        if (m_trigger == EItemEffectTrigger.AlwaysOn)
        {
            m_activeStatPercentage = m_totalStatPercentage;
        }
    }

    public void Process(float timeStep)
    {      
        if (m_trigger != EItemEffectTrigger.AlwaysOn)
        {
            if (m_timer > 0)
            {
                m_timer = Mathf.Max(0.0f, m_timer - timeStep);

                // Mathf.Max clamps the timer to exactly 0, so expiry clears the active strength
                // once and stays expired.
                if (m_timer <= 0)
                {                    
                    m_activeStatPercentage = 0;
                }
            }

            // Both timers run at the same time. For DamageIncrease (duration 3, cooldown 9) the
            // effect is active for 3 seconds and can fire again 6 seconds after it ends.
            if (m_cooldownTimer > 0)
            {
                m_cooldownTimer = Mathf.Max(0.0f, m_cooldownTimer - timeStep);
            }
        }
    }

    public bool OnTriggerEvent()
    {
        // Rolls only when the effect is neither active nor cooling down. With chance 0.1, roughly
        // one event in ten fires it. Returns true only when it fires.
        if (m_cooldownTimer <= 0 && m_timer <= 0)
        {
            float decisionBoundary = UnityEngine.Random.Range(0f, 1f);
            if (decisionBoundary < m_chance)
            {
                m_timer = m_duration;
                m_cooldownTimer = m_cooldown;
                m_activeStatPercentage = m_totalStatPercentage;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Remaining fraction of the active duration: 1 right after firing and 0 once it has expired.
    /// </summary>
    public float GetNormalizedTimer()
    {
        return m_timer / m_duration;
    }

    public float GetStatRarity()
    {
        return m_statRarity;
    }
    
    public float GetStatScale()
    {
        return m_statScale;
    }

    public char GetStatID()
    {
        return m_statID;
    }

    public EItemEffectType GetEffectType()
    {
        return m_effectType;
    }

    public EItemEffectTrigger GetTrigger()
    {
        return m_trigger;
    }

    public string GetDescTextID()
    {
        return m_descTextID;
    }

    public float GetActivePercentage()
    {
        return m_activeStatPercentage;
    }

    public float GetDuration()
    {
        return m_duration;
    }
}
