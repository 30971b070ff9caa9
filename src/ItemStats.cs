/*
 * Holds one item's numeric stats, reads and writes them as XML, and turns them into text and
 * numbers for the item info panel and for stat comparison tables. LoadFromXml and SaveToXml use
 * the same attribute names and defaults, so SaveToXml leaves out zero stats and a level of 1, and
 * LoadFromXml restores those same defaults. For a table, a caller collects StatIDs with
 * AddUsedStatIDs over one or more items, then calls GetStatHeadingText for each row label and
 * GetValue or GetValueText for each cell. Compare and GetStatBiases read only the stored fields.
 * GetStatBiases also uses the per-level scaling data from the GameData singleton.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

//-------------------------------------------------------------------------------------------------
public class ItemStats
{
    /// <summary>
    /// Row identifiers for stat tables. AddUsedStatIDs always adds Type, GearScore and Quality. It
    /// adds each other ID only when its backing field is non-zero, and an item gets either
    /// WeaponDamage or WeaponDamagePerSecond, depending on whether its attack rate is zero.
    /// </summary>
    public enum StatID
    {
        Type,
        GearScore,
        Quality,

        Strength,
        Toughness,
        WeaponDamage,
        WeaponDamagePerSecond,
        Capacity,
        AttackRate,
        Reload,
        BlastRadius,
        BlockPercent,
        CritChance,
        CritDamage,
        Effect,
        PVPOpponentDmgMult,
        PVPOpponentDmgResist,
        PVPFuryBuildupMult,
        PVPFuryBuildupResist,
    }

    /// <summary>
    /// Starts at 1 to match the default in LoadFromXml and the value that SaveToXml skips.
    /// GetStatBiases uses it to pick the per-level scaling row.
    /// </summary>
    public int m_iLevel = 1;

    public float m_fStrength;
    public float m_fToughness;
    /// <summary>
    /// Held in units that GetCritPercentage scales by 0.01 for display, so 250 is shown as 2.5.
    /// </summary>
    public float m_fCritChance;
    public float m_fCritDamage;
    public float m_fWeaponDamage;
    public float m_fWeaponCapacity;
    /// <summary>
    /// Treated as milliseconds per shot: dividing by 1000 gives seconds per shot, which is then
    /// inverted. Zero means the item has no rate, and every inversion in this class checks for zero
    /// first.
    /// </summary>
    public float m_fAttackRate;
    /// <summary>
    /// Treated as milliseconds per reload step. Shields show it as seconds per reload, while other
    /// items multiply it by capacity to get the full reload time.
    /// </summary>
    public float m_fReloadRate;
    public float m_fBlockPercent;
    public float m_fBlastRadius;
    /// <summary>
    /// Paired with m_eEffectType. ItemEffects formats the two together, and the panel only shows
    /// the effect when this value is non-zero, whatever the type is.
    /// </summary>
    public float m_fEffectValue;
    public EItemEffectType m_eEffectType = EItemEffectType.None;

    /// <summary>
    /// The four PvP stats are read and written like the others. The info panel shows them
    /// multiplied by 10 and rounded, while GetValueText and GetValue use the raw value.
    /// </summary>
    public float m_fMultiplayerOpponentDmgMultiplier;
    public float m_fMultiplayerOpponentDmgResistance;
    public float m_fMultiplayerFuryBuildupMultiplier;
    public float m_fMultiplayerFuryBuildupResistance;

    //Upgrade states
    private const string c_spriteID_FullUpgradeDot  = "13";
    /// <summary>
    /// Used as sprite ids inside "&lt;sprite=...&gt;" rich-text tags by
    /// GetCurrentUpgradeStateString, the full dot for upgrades already applied and the empty dot
    /// for those still available.
    /// </summary>
    private const string c_spriteID_EmptyUpgradeDot = "14";

    private const string NEW_LINE = "\n";

    //Biases
    public const int BiasableStatsCount = 9; // number of floats returned by the function GetStatBiases

    //-------------------------------------------------------------------------------------
    public ItemStats()
    {
    }

    //-------------------------------------------------------------------------------------
    public void Copy(ItemStats stats)
    {
        // Copies every serialised field, the effect type included, field by field. The argument
        // must not be null, because its fields are read with no check.
        m_iLevel = stats.m_iLevel;

        m_fStrength = stats.m_fStrength;
        m_fToughness = stats.m_fToughness;
        m_fCritChance = stats.m_fCritChance;
        m_fCritDamage = stats.m_fCritDamage;
        m_fWeaponDamage = stats.m_fWeaponDamage;
        m_fWeaponCapacity = stats.m_fWeaponCapacity;
        m_fAttackRate = stats.m_fAttackRate;
        m_fReloadRate = stats.m_fReloadRate;
        m_fBlockPercent = stats.m_fBlockPercent;
        m_fBlastRadius = stats.m_fBlastRadius;
        m_fEffectValue = stats.m_fEffectValue;
        m_eEffectType = stats.m_eEffectType;

        m_fMultiplayerOpponentDmgMultiplier = stats.m_fMultiplayerOpponentDmgMultiplier;
        m_fMultiplayerOpponentDmgResistance = stats.m_fMultiplayerOpponentDmgResistance;
        m_fMultiplayerFuryBuildupMultiplier = stats.m_fMultiplayerFuryBuildupMultiplier;
        m_fMultiplayerFuryBuildupResistance = stats.m_fMultiplayerFuryBuildupResistance;
    }

    //-------------------------------------------------------------------------------------
    public void LoadFromXml( XmlElement xmlStats )
    {
        // Each missing attribute falls back to its default: level 1, effect None, and 0 for every
        // float. A partial element therefore gives a valid set of stats, and this mirrors what
        // SaveToXml leaves out.
        m_iLevel = XmlUtil.GetInt(xmlStats, "level", 1);

        m_fStrength = XmlUtil.GetFloat(xmlStats, "strength", 0.0f);
        m_fToughness = XmlUtil.GetFloat(xmlStats, "toughness", 0.0f);
        m_fCritChance = XmlUtil.GetFloat(xmlStats, "critchance", 0.0f);
        m_fCritDamage = XmlUtil.GetFloat(xmlStats, "critdamage", 0.0f);

        m_fMultiplayerOpponentDmgMultiplier = XmlUtil.GetFloat(xmlStats, "pvpOpponentDmgMult", 0.0f);
        m_fMultiplayerOpponentDmgResistance = XmlUtil.GetFloat(xmlStats, "pvpOpponentDmgResist", 0.0f);
        m_fMultiplayerFuryBuildupMultiplier = XmlUtil.GetFloat(xmlStats, "pvpFuryBuildupMult", 0.0f);
        m_fMultiplayerFuryBuildupResistance = XmlUtil.GetFloat(xmlStats, "pvpFuryBuildupResist", 0.0f);

        // The effect name is parsed into the enum, and None is the fallback when the attribute is
        // absent.
        m_eEffectType = XmlUtil.GetEnum<EItemEffectType>(xmlStats, "effect", EItemEffectType.None);
        m_fEffectValue = XmlUtil.GetFloat(xmlStats, "effectval", 0.0f);

        m_fWeaponDamage = XmlUtil.GetFloat(xmlStats, "weapondamage", 0.0f);
        m_fWeaponCapacity = XmlUtil.GetFloat(xmlStats, "capacity", 0.0f);
        m_fAttackRate = XmlUtil.GetFloat(xmlStats, "attackrate", 0.0f);
        m_fReloadRate = XmlUtil.GetFloat(xmlStats, "reloadrate", 0.0f);
        m_fBlastRadius = XmlUtil.GetFloat(xmlStats, "blastradius", 0.0f);
        m_fBlockPercent = XmlUtil.GetFloat(xmlStats, "block", 0.0f);
    }

    //-------------------------------------------------------------------------------------
    public void SaveToXml(XmlDocument doc, XmlElement xmlStats)
    {
        // Each value is written only when it differs from the default that LoadFromXml would
        // supply, so a save followed by a load gives the same values with a smaller element.
        if (m_iLevel != 1)
        {
            XmlUtil.SetInt(xmlStats, "level", m_iLevel);
        }

        if (m_fStrength != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "strength", m_fStrength);
        }

        if (m_fToughness != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "toughness", m_fToughness);
        }

        if (m_fCritChance != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "critchance", m_fCritChance);
        }

        if (m_fCritDamage != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "critdamage", m_fCritDamage);
        }

        if (m_fMultiplayerOpponentDmgMultiplier != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "pvpOpponentDmgMult", m_fMultiplayerOpponentDmgMultiplier);
        }

        if (m_fMultiplayerOpponentDmgResistance != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "pvpOpponentDmgResist", m_fMultiplayerOpponentDmgResistance);
        }

        if (m_fMultiplayerFuryBuildupMultiplier != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "pvpFuryBuildupMult", m_fMultiplayerFuryBuildupMultiplier);
        }

        if (m_fMultiplayerFuryBuildupResistance != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "pvpFuryBuildupResist", m_fMultiplayerFuryBuildupResistance);
        }

        if (m_eEffectType != EItemEffectType.None)
        {
            // Written directly as the enum member name, which LoadFromXml's GetEnum parses back
            // under the same "effect" key.
            xmlStats.SetAttribute("effect", m_eEffectType.ToString());
        }

        if (m_fEffectValue != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "effectval", m_fEffectValue);
        }

        if (m_fWeaponDamage != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "weapondamage", m_fWeaponDamage);
        }

        if (m_fWeaponCapacity != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "capacity", m_fWeaponCapacity);
        }

        if (m_fAttackRate != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "attackrate", m_fAttackRate);
        }

        if (m_fReloadRate != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "reloadrate", m_fReloadRate);
        }

        if (m_fBlastRadius != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "blastradius", m_fBlastRadius);
        }

        if (m_fBlockPercent != 0.0f)
        {
            XmlUtil.SetFloat(xmlStats, "block", m_fBlockPercent);
        }
    }

    //-------------------------------------------------------------------------------------
    public static float GetCritPercentage(float iStatValue)
    {
        // Turns a stored crit value into the percentage that is displayed, for example 250 * 0.01
        // = 2.5.
        return iStatValue * 0.01f;
    }

    //-------------------------------------------------------------------------------------
    public string GetInfoPanelText(InventoryItem item, bool includeQualityAndGear = true)
    {
        // Builds the panel text one stat at a time, in a fixed order. Each stat adds one line
        // ending in a newline only when its value is non-zero, so an item with no stats and
        // includeQualityAndGear false gives an empty string. The colour tag is passed as format
        // argument 0 for the localised template to place.
        string strings = string.Empty;

        // Worked out once, because both the speed label and the capacity label switch to
        // gatling-specific text.
        bool bGatlingCannon = (item.GetSubType() == ItemSubType.GatlingCannon);

        if (includeQualityAndGear)
        {
            // Header line made of the quality name, the gear score string and the upgrade-dot
            // sprites, the last two after a white colour tag.
            strings = string.Format("{0}, <#ffffff>{1}, {2}\n",
                InventoryItem.GetQualityName(item.GetQuality()),
                GameText.GetGearScoreString(item.CalcGearScore()),
                GetCurrentUpgradeStateString(item));
        }

        if (m_fWeaponDamage != 0)
        {
            if (m_fAttackRate != 0)
            {
                // Damage per second is shots per second times damage, truncated to int. For
                // example, 250 ms per shot gives 0.25 s and 4 shots per second, so damage 30 shows
                // as 120.
                float secondsPerShot = m_fAttackRate / 1000.0f;
                float shotsPerSecond = 1.0f / secondsPerShot;
                int dps = (int)(shotsPerSecond * m_fWeaponDamage);
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONDPS", false), "<#ffffffff>", dps) + "\n");
            }
            else if (item.GetSubType() == ItemSubType.LightningCannon)
            {
                // This is a weird hack that allows us to display a fairly useful number to the player even though
                // lightning cannons have zero attack rate, and therefore the shotsPerSecond calculation above
                // causes a divide by zero.
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONDPS", false), "<#ffffffff>", (int)m_fWeaponDamage) + "\n");
            }
            else
            {
                // With a zero attack rate, and not a lightning cannon, the flat damage is shown
                // instead of DPS.
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONDAMAGE", false), "<#ffffffff>", (int)m_fWeaponDamage) + "\n");
            }
        }

        if (m_fBlastRadius != 0)
        {
            // Lightning cannons label this radius as an arc radius. All other items call it a
            // blast radius.
            if (item.GetSubType() == ItemSubType.LightningCannon)
            {
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_ARCRADIUS", false), "<#ffffffff>", (int)m_fBlastRadius) + "\n");
            }
            else
            {
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_BLASTRADIUS", false), "<#ffffffff>", (int)m_fBlastRadius) + "\n");
            }
        }

        if (m_fBlockPercent != 0)
        {
            // The cast applies to the percent before the multiply, so the fraction is dropped
            // first. For example, 2.7 at level 5 gives 2 * 5 = 10.
            int blockAmount = (int)m_fBlockPercent * item.GetLevel();
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_SHIELDBLOCK", false), "<#ffffffff>", blockAmount) + "\n");
        }

        if (m_fAttackRate != 0)
        {
            // Shots per second are rounded to a whole number before "n0" formatting. For example,
            // 300 ms gives 3.33, which shows as 3.
            float secondsPerShot = m_fAttackRate / 1000.0f;
            float shotsPerSecond = 1.0f / secondsPerShot;
            shotsPerSecond = Mathf.Round(shotsPerSecond);

            if (bGatlingCannon)
            {
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONSPEED_GATLING", false), "<#ffffffff>", shotsPerSecond.ToString("n0")) + "\n");
            }
            else
            {
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONSPEED", false), "<#ffffffff>", shotsPerSecond.ToString("n0")) + "\n");
            }
        }

        if (m_fWeaponCapacity != 0)
        {
            // Shield slot takes priority over the gatling check when choosing the capacity label.
            if (item.GetSlot() == ItemSlot.Shield)
            {
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_SHIELDCAPACITY", false), "<#ffffffff>", (int)m_fWeaponCapacity) + "\n");
            }
            else if (bGatlingCannon)
            {
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONCAPACITY_GATLING", false), "<#ffffffff>", (int)m_fWeaponCapacity) + "\n");
            }
            else
            {
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONCAPACITY", false), "<#ffffffff>", (int)m_fWeaponCapacity) + "\n");
            }
        }

        if (m_fReloadRate != 0)
        {
            // Converts milliseconds to seconds. For example, 500 becomes 0.5.
            float secondsPerReload = m_fReloadRate / 1000.0f;
            if (item.GetSlot() == ItemSlot.Shield)
            {
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_SHIELDRELOAD_SPR", false), "<#ffffffff>", secondsPerReload) + "\n");
            }
            else
            {
                // Full reload time for a non-shield item is seconds per reload times capacity. For
                // example, 0.5 s with capacity 6 gives 3 s. A capacity of zero gives 0.
                float reloadTimeInSeconds = secondsPerReload * m_fWeaponCapacity;
                strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_WEAPONRELOAD", false), "<#ffffffff>", reloadTimeInSeconds) + "\n");
            }
        }

        if (m_fStrength != 0)
        {
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_STRENGTH", false), "<#ffffffff>", (int)m_fStrength) + "\n");
        }

        if (m_fToughness != 0)
        {
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_TOUGHNESS", false), "<#ffffffff>", (int)m_fToughness) + "\n");
        }

        if (m_fCritChance != 0)
        {
            // Both crit lines use a green colour tag and pass the 0.01-scaled percentage as a
            // float, so the template decides how many decimals to show.
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_CRITCHANCE", false), "<#22ff22>", GetCritPercentage(m_fCritChance)) + "\n");
        }

        if (m_fCritDamage != 0)
        {
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_CRITDAMAGE", false), "<#22ff22>", GetCritPercentage(m_fCritDamage)) + "\n");
        }

        if (m_fEffectValue != 0)
        {
            strings += "<#ffff44>"; //Ensure the text is coloured correctly, this was previously supplied via the GameText json file
            // ItemEffects builds the whole effect sentence from the type and value, and this line
            // appends only the trailing newline.
            strings += (ItemEffects.GetInstance().GetFormattedEffectString(m_eEffectType, m_fEffectValue) + "\n");
        }

        if (m_fMultiplayerOpponentDmgMultiplier != 0)
        {
            // The product is a float widened to double for System.Math.Round, which rounds a .5
            // midpoint to the nearest even whole number. For example, 1.25 * 10 = 12.5 becomes 12.
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_PVP_OPPONENT_DMG_MULT_NO_PERCENT", false), 
                "<#FF2424>", System.Math.Round(m_fMultiplayerOpponentDmgMultiplier * 10)) + "\n"); // values are stored in kgs as multiplier * 10 to be 1dp
        }

        if (m_fMultiplayerOpponentDmgResistance != 0)
        {
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_PVP_OPPONENT_DMG_RESIST_NO_PERCENT", false), 
                "<#4FE5D5>", System.Math.Round(m_fMultiplayerOpponentDmgResistance * 10)) + "\n");
        }

        if (m_fMultiplayerFuryBuildupMultiplier != 0)
        {
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_PVP_FURY_BUILDUP_MULT_NO_PERCENT", false), 
                "<#E0E449>", System.Math.Round(m_fMultiplayerFuryBuildupMultiplier * 10)) + "\n");
        }

        if (m_fMultiplayerFuryBuildupResistance != 0)
        {
            strings += (string.Format(GameText.Get("STR_ITEMSTATPANEL_PVP_FURY_BUILDUP_RESIST_NO_PERCENT", false),
                "<#CE3AC2>", System.Math.Round(m_fMultiplayerFuryBuildupResistance * 10)) + "\n");
        }

        // Returns the joined lines. When there is any content, the string ends with a newline.
        return strings;
    }

    //-------------------------------------------------------------------------------------
    public string GetCurrentUpgradeStateString(InventoryItem item)
    {
        // Reads the applied and maximum upgrade counts from the item and passes them to the
        // overload that draws the dots.
        return GetCurrentUpgradeStateString(item.GetNumUpgrades(), item.GetMaxNumUpgrades());
    }

    //-------------------------------------------------------------------------------------
    public string GetCurrentUpgradeStateString(int solidDots, int totalDots)
    {
        string upgradeStateString = string.Empty;

        // One sprite tag per possible upgrade, full dots first. For example, solidDots 2 and
        // totalDots 5 give two full dots then three empty ones. When totalDots is zero or negative
        // the result is empty, and when solidDots is greater than totalDots every dot is full.
        for (int i = 0; i < totalDots; ++i)
        {
            upgradeStateString += string.Format("<sprite={0}>",                
                i < solidDots ? 
                c_spriteID_FullUpgradeDot : c_spriteID_EmptyUpgradeDot);
        }

        return upgradeStateString;
    }

    //-------------------------------------------------------------------------------------
    // Get a list of the stat IDs that are non-zero
    public List<StatID> AddUsedStatIDs(List<StatID> usedStatIDs)
    {
        // Adds IDs to the caller's list and returns that same list. Calling it once per item on a
        // shared list gives the union of their stats, in the order each ID first appears and with
        // no duplicates.
        AddStatIDIfNotPresent(usedStatIDs, StatID.Type);
        AddStatIDIfNotPresent(usedStatIDs, StatID.GearScore);
        AddStatIDIfNotPresent(usedStatIDs, StatID.Quality);

        // Matches the panel's rule that a zero attack rate means flat damage. A lightning cannon
        // therefore adds WeaponDamage here even though its panel line uses the DPS template.
        if (m_fWeaponDamage != 0)
        {
            if (m_fAttackRate != 0)
            {
                AddStatIDIfNotPresent(usedStatIDs, StatID.WeaponDamagePerSecond);
            }
            else
            {
                AddStatIDIfNotPresent(usedStatIDs, StatID.WeaponDamage);
            }
        }
        if (m_fBlastRadius != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.BlastRadius);
        }
        if (m_fBlockPercent != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.BlockPercent);
        }
        if (m_fAttackRate != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.AttackRate);
        }
        if (m_fWeaponCapacity != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Capacity);
        }
        if (m_fReloadRate != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Reload);
        }
        if (m_fStrength != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Strength);
        }
        if (m_fToughness != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Toughness);
        }
        if (m_fCritChance != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.CritChance);
        }
        if (m_fCritDamage != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.CritDamage);
        }
        if (m_fEffectValue != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.Effect);
        }
        if (m_fMultiplayerOpponentDmgMultiplier != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.PVPOpponentDmgMult);
        }
        if (m_fMultiplayerOpponentDmgResistance != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.PVPOpponentDmgResist);
        }
        if (m_fMultiplayerFuryBuildupMultiplier != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.PVPFuryBuildupMult);
        }
        if (m_fMultiplayerFuryBuildupResistance != 0)
        {
            AddStatIDIfNotPresent(usedStatIDs, StatID.PVPFuryBuildupResist);
        }

        return usedStatIDs;
    }

    //-------------------------------------------------------------------------------------
    void AddStatIDIfNotPresent(List<StatID> usedStatIDs, StatID statID)
    {
        // Linear Contains check, which keeps each StatID at most once in the list no matter how
        // many items are added.
        if (!usedStatIDs.Contains(statID))
        {
            usedStatIDs.Add(statID);
        }
    }

    //-------------------------------------------------------------------------------------
    static public string GetStatHeadingText(StatID statID, ItemSlot slot = ItemSlot.None, ItemSubType subtype = ItemSubType.None)
    {
        // Every StatID member has a case below, so null comes back only for a value outside the
        // enum. The slot and subtype parameters affect only the BlastRadius, Capacity and Reload
        // labels.
        string statHeading = null;

        switch (statID)
        {
        case StatID.Type:
            statHeading = GameText.Get("STR_TYPE", false);
            break;
        case StatID.Quality:
            statHeading = GameText.Get("STR_QUALITY", false);
            break;
        case StatID.GearScore:
            statHeading = GameText.Get("STR_GEARSCORE_HEADER", false);
            break;
        case StatID.WeaponDamage:
            statHeading = GameText.Get("STR_WEAPONDAMAGE", false);
            break;
        case StatID.WeaponDamagePerSecond:
            statHeading = GameText.Get("STR_WEAPONDPS", false);
            break;
        case StatID.BlastRadius:
            // With the default subtype of None, the generic blast radius label is used.
            if (subtype == ItemSubType.LightningCannon)
            {
                statHeading = GameText.Get("STR_ARCRADIUS", false);
            }
            else
            {
                statHeading = GameText.Get("STR_BLASTRADIUS", false);
            }
            break;
        case StatID.BlockPercent:
            statHeading = GameText.Get("STR_SHIELDBLOCK", false);
            break;
        case StatID.AttackRate:
            statHeading = GameText.Get("STR_WEAPONSPEED", false);
            break;
        case StatID.Capacity:
            // With the default slot of None, the weapon labels are used for capacity and reload.
            if (slot == ItemSlot.Shield)
            {
                statHeading = GameText.Get("STR_SHIELDCAPACITY", false);
            }
            else
            {
                statHeading = GameText.Get("STR_WEAPONCAPACITY", false);
            }
            break;
        case StatID.Reload:
            if (slot == ItemSlot.Shield)
            {
                statHeading = GameText.Get("STR_SHIELDRELOAD", false);
            }
            else
            {
                statHeading = GameText.Get("STR_WEAPONRELOAD", false);
            }
            break;
        case StatID.Strength:
            statHeading = GameText.Get("STR_STRENGTH", false);
            break;
        case StatID.Toughness:
            statHeading = GameText.Get("STR_TOUGHNESS", false);
            break;
        case StatID.CritChance:
            statHeading = GameText.Get("STR_CRITCHANCE", false);
            break;
        case StatID.CritDamage:
            statHeading = GameText.Get("STR_CRITDAMAGE", false);
            break;
        case StatID.Effect:
            statHeading = GameText.Get("STR_SPECIAL", false);
            break;
        case StatID.PVPOpponentDmgMult:
            statHeading = GameText.Get("STR_PVP_OPP_DMG_MULT", false);
            break;
        case StatID.PVPOpponentDmgResist:
            statHeading = GameText.Get("STR_PVP_OPP_DMG_RESIST", false);
            break;
        case StatID.PVPFuryBuildupMult:
            statHeading = GameText.Get("STR_PVP_FURY_BUILDUP_MULT", false);
            break;
        case StatID.PVPFuryBuildupResist:
            statHeading = GameText.Get("STR_PVP_FURY_BUILDUP_RESIST", false);
            break;
        }

        return statHeading;
    }

    //-------------------------------------------------------------------------------------
    // returns a "raw" value
    public float GetValue(StatID statID, InventoryItem item)
    {
        // Returns a number for sorting or comparing values in a stat row. Derived stats are
        // recomputed here the same way as in the display text, but without truncating to int.
        switch (statID)
        {
            case StatID.Quality:
                {
                    // The quality enum is returned as its integer value, so qualities compare by
                    // their order in the enum.
                    return (int)item.GetQuality();
                }
            case StatID.GearScore:
                {
                    return item.CalcGearScore();
                }
            case StatID.WeaponDamage:
                {
                    return m_fWeaponDamage;
                }
            case StatID.WeaponDamagePerSecond:
                {
                    if (m_fAttackRate == 0)
                    {
                        return 0.0f;
                    }
                    else
                    {
                        // Untruncated DPS. For example, 300 ms and damage 10 gives 33.33, whereas
                        // the text version shows 33.
                        float secondsPerShot = m_fAttackRate /1000.0f;
                        float shotsPerSecond = 1.0f / secondsPerShot;
                        return shotsPerSecond * m_fWeaponDamage;
                    }
                }
            case StatID.BlastRadius:
                {
                    return m_fBlastRadius;
                }
            case StatID.BlockPercent:
                {
                    return m_fBlockPercent;
                }
            case StatID.AttackRate:
                {
                    if (m_fAttackRate == 0)
                    {
                        return 0.0f;
                    }
                    float secondsPerShot = m_fAttackRate /1000.0f;
                    float shotsPerSecond = 1.0f / secondsPerShot;
                    // Rounded shots per second, matching the whole number shown in the panel.
                    return Mathf.Round(shotsPerSecond);
                }
            case StatID.Capacity:
                {
                    return m_fWeaponCapacity;
                }
            case StatID.Reload:
                {
                    // Shields return seconds per reload. Other items return the full reload time
                    // in seconds, for example 500 * 6 / 1000 = 3.
                    if (item.GetSlot() == ItemSlot.Shield)
                    {
                        return m_fReloadRate / 1000.0f;
                    }
                    else
                    {
                        return m_fReloadRate * m_fWeaponCapacity / 1000.0f;
                    }
                }
            case StatID.Strength:
                {
                    return m_fStrength;
                }
            case StatID.Toughness:
                {
                    return m_fToughness;
                }
            case StatID.CritChance:
                {
                    // Returns the same 0.01-scaled percentage that is displayed, not the stored
                    // value.
                    return GetCritPercentage(m_fCritChance);
                }
            case StatID.CritDamage:
                {
                    return GetCritPercentage(m_fCritDamage);
                }
            case StatID.Effect:
                {
                    return m_fEffectValue;
                }
            case StatID.PVPOpponentDmgMult:
                {
                    return m_fMultiplayerOpponentDmgMultiplier;
                }
            case StatID.PVPOpponentDmgResist:
                {
                    return m_fMultiplayerOpponentDmgResistance;
                }
            case StatID.PVPFuryBuildupMult:
                {
                    return m_fMultiplayerFuryBuildupMultiplier;
                }
            case StatID.PVPFuryBuildupResist:
                {
                    return m_fMultiplayerFuryBuildupResistance;
                }
        }

        // Reached only for StatID.Type, which has no numeric value.
        return 0.0f;
    }

    //-------------------------------------------------------------------------------------
    // returns a formatted string value. LOC to this function.
    public string GetValueText(StatID statID, InventoryItem item)
    {
        // The localised counterpart of GetValue, one case per StatID. Type, Quality, GearScore,
        // Reload, BlockPercent and Effect read the item or a text template rather than only this
        // object's fields.
        string valueText = null;

        switch (statID)
        {
        case StatID.Type:
            // Looks up the item definition by subtype and translates its string ID to get the type
            // name.
            valueText = GameText.Get(WargearDatabase.GetInstance().GetItemDef(item.GetSubType()).GetStringID(), false);
            break;
        case StatID.Quality:
            valueText = InventoryItem.GetQualityName(item.GetQuality());
            break;
        case StatID.GearScore:
            valueText = item.CalcGearScore().ToString();
            break;
        case StatID.WeaponDamage:
            valueText = ((int)m_fWeaponDamage).ToString();
            break;
        case StatID.WeaponDamagePerSecond:
            // Checks for greater than zero rather than non-zero, so a negative rate also shows
            // "0".
            if (m_fAttackRate > 0)
            {
                float secondsPerShot = m_fAttackRate /1000.0f;
                float shotsPerSecond = 1.0f / secondsPerShot;
                valueText = ((int)(shotsPerSecond * m_fWeaponDamage)).ToString();
            }
            else
            {
                valueText = 0.ToString();
            }

            break;
        case StatID.BlastRadius:
            valueText = ((int)m_fBlastRadius).ToString();
            break;
        case StatID.BlockPercent:
            // Shows the truncated percent times the item level, then a space, then a template
            // filled with the percent and the level. For example, 3 at level 4 gives "12 "
            // followed by that template text.
            valueText = ((int)m_fBlockPercent * item.GetLevel()).ToString() + " ";
            valueText += string.Format(GameText.Get("STR_SHIELDBLOCKINFO", false), (int)(m_fBlockPercent), item.GetLevel());
            break;
        case StatID.AttackRate:
            if (m_fAttackRate == 0)
            {
                // Returns at once, because the division below would otherwise divide by zero.
                return "0";
            }

            float fSecondsPerShot = m_fAttackRate /1000.0f;
            float fShotsPerSecond = 1.0f / fSecondsPerShot;
            fShotsPerSecond = Mathf.Round(fShotsPerSecond);
            valueText = ((int)fShotsPerSecond).ToString();
            break;
        case StatID.Capacity:
            valueText = ((int)m_fWeaponCapacity).ToString();
            break;
        case StatID.Reload:
            float fSecondsPerReload = m_fReloadRate /1000.0f;
            if (item.GetSlot() == ItemSlot.Shield)
            {
                valueText = string.Format(GameText.Get("STR_SHIELDRELOAD_SPR", false), fSecondsPerReload);
            }
            else
            {
                float fReloadTimeInSeconds = fSecondsPerReload * m_fWeaponCapacity;
                // Weapon reload seconds are preformatted with one decimal ("n1"). The shield
                // template gets the raw float and formats it itself.
                valueText = string.Format(GameText.Get("STR_WEAPONRELOAD_SECS", false), fReloadTimeInSeconds.ToString("n1"));
            }
            break;
        case StatID.Strength:
            // Strength and Toughness share the same plus-sign template, with the value truncated
            // to int.
            valueText = string.Format(GameText.Get("STR_PLUS_INT", false), (int)m_fStrength);
            break;
        case StatID.Toughness:
            valueText = string.Format(GameText.Get("STR_PLUS_INT", false), (int)m_fToughness);
            break;
        case StatID.CritChance:
            // The crit percentage is truncated before formatting. For example, 250 becomes 2.5,
            // which shows as 2.
            valueText = string.Format(GameText.Get("STR_CRIT", false), (int)GetCritPercentage(m_fCritChance));
            break;
        case StatID.CritDamage:
            valueText = string.Format(GameText.Get("STR_CRIT", false), (int)GetCritPercentage(m_fCritDamage));
            break;
        case StatID.Effect:
            valueText = ItemEffects.GetInstance().GetFormattedEffectString(m_eEffectType, m_fEffectValue);
            break;
        case StatID.PVPOpponentDmgMult:
            // PvP stats go into the percentage template without the times-10 scaling the info
            // panel uses.
            valueText = string.Format(GameText.Get("STR_VALUE_PERCENTAGE", false), m_fMultiplayerOpponentDmgMultiplier);
            break;
        case StatID.PVPOpponentDmgResist:
            valueText = string.Format(GameText.Get("STR_VALUE_PERCENTAGE", false), m_fMultiplayerOpponentDmgResistance);
            break;
        case StatID.PVPFuryBuildupMult:
            valueText = string.Format(GameText.Get("STR_VALUE_PERCENTAGE", false), m_fMultiplayerFuryBuildupMultiplier);
            break;
        case StatID.PVPFuryBuildupResist:
            valueText = string.Format(GameText.Get("STR_VALUE_PERCENTAGE", false), m_fMultiplayerFuryBuildupResistance);
            break;
        }

        return valueText;
    }

    //-------------------------------------------------------------------------------------
    // 0 no change or very subtle changes
    // +/- 1 to 4 = small change
    // +/- 5 to 8 = big change
    // +/- 9 or more = imposing change
    public int Compare(ItemStats otherItemStats)
    {
        // Counts how many of eleven stats are higher and how many lower than in the other item,
        // ignoring how large each difference is. The PvP stats and level are not included.
        float[] changes = new float[11];
        changes[0] = m_fStrength - otherItemStats.m_fStrength;
        changes[1] = m_fToughness - otherItemStats.m_fToughness;
        changes[2] = m_fCritChance - otherItemStats.m_fCritChance;
        changes[3] = m_fCritDamage - otherItemStats.m_fCritDamage;
        changes[4] = m_fWeaponDamage - otherItemStats.m_fWeaponDamage;
        changes[5] = m_fWeaponCapacity - otherItemStats.m_fWeaponCapacity;
        // Attack rate and reload are times, where a lower value is better, so their differences
        // are reversed: a faster item still counts as an improvement.
        changes[6] = otherItemStats.m_fAttackRate - m_fAttackRate;
        changes[7] = otherItemStats.m_fReloadRate - m_fReloadRate;
        changes[8] = m_fBlockPercent - otherItemStats.m_fBlockPercent;
        changes[9] = m_fBlastRadius - otherItemStats.m_fBlastRadius;
        changes[10] = m_fEffectValue - otherItemStats.m_fEffectValue;

        int iChanges = 0;
        // Adds one for each better stat and subtracts one for each worse stat, so the net result
        // lies between -11 and 11.
        for (int i = 0; i < 11; ++i)
        {
            if (changes[i] > 0)
            {
                iChanges++;
            }
            else if (changes[i] < 0)
            {
                iChanges--;
            }
        }

        // Upgrade
        if (iChanges > 4)
        {
            // Bands on the net count: above 4 gives 3, 3 to 4 gives 2, and 1 to 2 gives 1.
            // Negative counts mirror this. For example, 5 better and 1 worse gives a net 4, which
            // returns 2.
            return 3; // big upgrade
        }
        else if (iChanges > 2)
        {
            return 2; // medium upgrade
        }
        else if (iChanges > 0)
        {
            return 1; // small upgrade
        }

        // Downgrade
        if (iChanges < -4)
        {
            return -3; // big downgrade
        }
        else if (iChanges < -2)
        {
            return -2; // medium downgrade
        }
        else if (iChanges < 0)
        {
            return -1; // small downgrade
        }

        return 0; // no change
    }

    //-------------------------------------------------------------------------------------
    public float[] GetStatBiases()
    {
        // Fills nine slots (strength, toughness, crit chance, crit damage, effect, then the four
        // PvP stats) and divides each by their sum, so the non-zero slots add up to 1. For
        // example, strength 30 and toughness 10 alone give 0.75 and 0.25.
        float fTotal = 0.0f;
        float[] statBiases = new float[BiasableStatsCount];

        // only add stats which have a non-zero value. Everything else should contribute nothing to the ratios, despite what's set in the XML

        if (m_fStrength != 0)
        {
            // Strength and toughness go in as raw values. The other seven stats are first turned
            // into fractions of their per-level reference value.
            statBiases[0] = m_fStrength;
            fTotal += statBiases[0];
        }
        if (m_fToughness != 0)
        {
            statBiases[1] = m_fToughness;
            fTotal += statBiases[1];
        }
        if (m_fCritChance != 0)
        {
            // Crit, effect and PvP stats use the item's own level to pick the scaling row, so the
            // same raw value weighs differently at different levels.
            statBiases[2] = CritChanceToStatValue(m_fCritChance, m_iLevel);
            fTotal += statBiases[2];
        }
        if (m_fCritDamage != 0)
        {
            statBiases[3] = CritDamageToStatValue(m_fCritDamage, m_iLevel);
            fTotal += statBiases[3];
        }
        if (m_fEffectValue != 0)
        {
            statBiases[4] = ItemEffects.GetInstance().EffectChanceToStatValue(m_fEffectValue, m_iLevel, m_eEffectType);
            fTotal += statBiases[4];
        }

        if (m_fMultiplayerFuryBuildupMultiplier != 0)
        {
            statBiases[5] = PlayerFuryBuildupMultiplierToStatValue(m_fMultiplayerFuryBuildupMultiplier, m_iLevel);
            fTotal += statBiases[5];
        }
        if (m_fMultiplayerFuryBuildupResistance != 0)
        {
            statBiases[6] = OpponentFuryBuildupResistanceToStatValue(m_fMultiplayerFuryBuildupResistance, m_iLevel);
            fTotal += statBiases[6];
        }
        if (m_fMultiplayerOpponentDmgMultiplier != 0)
        {
            statBiases[7] = PlayerDamageOnOpponentMultiplierToStatValue(m_fMultiplayerOpponentDmgMultiplier, m_iLevel);
            fTotal += statBiases[7];
        }
        if (m_fMultiplayerOpponentDmgResistance != 0)
        {
            statBiases[8] = OpponentDamageOnPlayerResistanceToStatValue(m_fMultiplayerOpponentDmgResistance, m_iLevel);
            fTotal += statBiases[8];
        }

        // convert the biases into ratios
        if (fTotal > 0.0f)
        {
            // Normalising only happens when the total is positive. When every stat is zero, the
            // array stays all zeros instead of being divided by zero.
            for (int i = 0; i < BiasableStatsCount; ++i)
            {
                statBiases[i] /= fTotal;
            }
        }

        // The array length always equals BiasableStatsCount, which must stay in step with the nine
        // indices filled above.
        return statBiases;
    }

    //-------------------------------------------------------------------------------------
    private float CritChanceToStatValue(float value, int iItemLevel)
    {
        // Divides the stored value by the level's crit-chance factor times 10000. For example, a
        // factor of 0.005 gives 50, so a value of 25 becomes 0.5. A zero factor makes the division
        // give infinity or NaN.
        PlayerLevelScaling playerLevelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        float maxValue = playerLevelScaling.fCritChanceToPercentage * 10000.0f; // ItemLevelScaling.critchance_to_percentage is a percentage, eg 0.5% is actually stored as 0.005
        return value / maxValue;
    }

    //-------------------------------------------------------------------------------------
    private float CritDamageToStatValue(float value, int iItemLevel)
    {
        // Same conversion as the crit-chance helper, using the level's crit-damage factor.
        PlayerLevelScaling playerLevelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        float maxValue = playerLevelScaling.fCritDamageToPercentage * 10000.0f; // ItemLevelScaling.critdamage_to_percentage is a percentage, eg 0.5% is actually stored as 0.005
        return value / maxValue;
    }

    //-------------------------------------------------------------------------------------
    private float PlayerFuryBuildupMultiplierToStatValue(float value, int iItemLevel)
    {
        // Same conversion using the level's fury-buildup multiplier factor. It fills bias slot 5.
        PlayerLevelScaling playerLevelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        float maxValue = playerLevelScaling.fPlayerFuryBuildupMultToPercentage * 10000.0f;
        return value / maxValue;
    }

    //-------------------------------------------------------------------------------------
    private float OpponentFuryBuildupResistanceToStatValue(float value, int iItemLevel)
    {
        // Same conversion using the level's fury-buildup resistance factor. It fills bias slot 6.
        PlayerLevelScaling playerLevelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        float maxValue = playerLevelScaling.fOpponentFuryBuildupResistToPercentage * 10000.0f;
        return value / maxValue;
    }

    //-------------------------------------------------------------------------------------
    private float PlayerDamageOnOpponentMultiplierToStatValue(float value, int iItemLevel)
    {
        // Same conversion using the level's opponent-damage multiplier factor. It fills bias slot
        // 7.
        PlayerLevelScaling playerLevelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        float maxValue = playerLevelScaling.fPlayerDmgOnOpponentMultToPercentage * 10000.0f;
        return value / maxValue;
    }

    //-------------------------------------------------------------------------------------
    private float OpponentDamageOnPlayerResistanceToStatValue(float value, int iItemLevel)
    {
        // Same conversion using the level's opponent-damage resistance factor. It fills bias slot
        // 8.
        PlayerLevelScaling playerLevelScaling = GameData.GetInstance().GetLevellingData().GetItemScalingData(iItemLevel);
        float maxValue = playerLevelScaling.fOpponentDmgOnPlayerResistToPercentage * 10000.0f;
        return value / maxValue;
    }
}
