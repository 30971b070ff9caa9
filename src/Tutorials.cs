// A class for game Tutorial settings.
public class Tutorials
{
    // Dynamic Shield Config Section
    public int DynamicShieldConcecutiveBlockFailCount;
    /// <summary>
    /// The level cap fields below are strings, so any parsing of them happens where they are read.
    /// </summary>
    public float DynamicShieldTutorialDisplayTime;
    public string DynamicShieldSpawnLevelCap;
    public int DynamicShieldMaxPlayerLevel;
    public int DynamicShieldMaxShieldBlocks;

    /// <summary>
    /// Stored as a string, like the level cap fields.
    /// </summary>
    public string DynamicCarapaceWeaponAllowFromLvlCompleted;

    // Dynamic melee spawn levels
    public string DynamicMeleeSpawnLevelCap;
    /// <summary>
    /// Stored as a string, so the reader decides how to parse it.
    /// </summary>
    public string CutsceneAndMeleeWeaponLockoutInfoLevelCap;
    public string StopShowingAmmoHintLevel;
}
