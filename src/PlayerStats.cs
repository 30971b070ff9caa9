public class PlayerStats
{
    public int m_iItemStrength;
    public int m_iItemToughness;
    public int m_iItemCritChance;
    public int m_iItemCritDamage;

    public float m_fHPScale;
    public float m_fToughnessAsPercentage;

    public float m_fBaseDamageScale;
    public float m_fCritChance;
    public float m_fCritDamage;

    // Cumulative sums of several stats - typically we assign everything to m_fGunDamage.
    public float m_fGunDamage;
    public float m_fCannonDamage;
    public float m_fCarapaceDamage;
    public float m_fMeleeDamage;

    // Extra stuff for equipped weapons.
    public float m_fCannonBlastRadius;
    public float m_fCarapaceBlastRadius;

    // Item subtypes
    public ItemSubType m_gunSubtype;
    public ItemSubType m_cannonSubtype;
    public ItemSubType m_carapaceSubtype;
    public ItemSubType m_meleeSubtype;

    public float m_fShieldBlockValue;

    public int m_iShieldBlockLevel;

    //NOTE: DON'T ADD THE STATS HERE, add them to GetPlayerStats in gamedataplayer because this object isn't used in one player mode battles (for consistency with clients).
    public string GetInfoPanelText()
    {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        PlayerStats playerStats = playerData.GetStats();
        float playerBaseHP = GameData.GetInstance().GetLevellingData().GetPlayerBaseHP();

        // Every value is read from the live player stats, never from this instance's own fields,
        // so any PlayerStats object gives the same text.
        string valueString =
            ((playerStats.m_fHPScale * playerBaseHP).ToString("n0") + '\n') +                            // Health int
            ((playerStats.m_iItemToughness).ToString("n0") + '\n') +                                     // Toughness int
            ((playerStats.m_fToughnessAsPercentage).ToString("p1") + '\n') +                            // Toughness %
            ((playerStats.m_iItemStrength).ToString("n0") + '\n') +                                      // Strength int
            ((playerStats.m_fBaseDamageScale-1).ToString("p1") + '\n') +                       // Strength as a percentage
            ((playerStats.m_fCritChance).ToString("p1") + '\n') +                                       // Crit Chance
            ((playerStats.m_fCritDamage).ToString("p1"));                                       // Crit Damage

        return valueString;
    }

    public string GetInfoPanelText_SplitLeft()
    {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        PlayerStats playerStats = playerData.GetStats();
        float playerBaseHP = GameData.GetInstance().GetLevellingData().GetPlayerBaseHP();

        // Same first three rows as GetInfoPanelText, split out so the panel can lay them out in
        // three columns.
        string valueString =
            ((playerStats.m_fHPScale * playerBaseHP).ToString("n0") + '\n') +                            // Health int
            ((playerStats.m_iItemToughness).ToString("n0") + '\n') +                                     // Toughness int
            ((playerStats.m_fToughnessAsPercentage).ToString("p1"));                           // Toughness %

        return valueString;
    }

    public string GetInfoPanelText_SplitCentre()
    {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        PlayerStats playerStats = playerData.GetStats();

        string valueString =
            ((playerStats.m_iItemStrength).ToString("n0") + '\n') +                                     // Strength int
            ((playerStats.m_fBaseDamageScale - 1).ToString("p1"));                        // Strength as a percentage

        return valueString;
    }

    public string GetInfoPanelText_SplitRight()
    {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        PlayerStats playerStats = playerData.GetStats();

        // "p1" multiplies by 100, so these fields are stored as fractions: 0.05 shows as "5.0%".
        string valueString =
            ((playerStats.m_fCritChance).ToString("p1") + '\n') +                                       // Crit Chance
            ((playerStats.m_fCritDamage).ToString("p1"));                                       // Crit Damage

        return valueString;
    }
}
