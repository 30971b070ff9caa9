/*
 * Chooses which tip to show after a failed mission and counts failures across missions.
 * OnMissionEnded updates the counters, which are saved with the game, and GetTip then runs a fixed
 * priority list of checks. The first check that matches returns its string key. If none match,
 * GetTip steps through a rotating list of generic tips. GetTip also sets the portrait ID that
 * GetTipPortraitID returns, so it has to be called first.
 */
using System.Collections.Generic;
using UnityEngine;


public class GameDataFailureTips
{
    private int m_sameMissionFailedCount = 0;
    private int m_anyMissionFailedCount = 0;
    private int m_genericTipCycleIdx = 0;
    /// <summary>
    /// Key in the form level ID, dash, challenge ID, built in OnMissionEnded.
    /// </summary>
    private string m_lastMissionFailed = string.Empty;
    private string m_tipPortraitID = string.Empty;

    /// <summary>
    /// Cycled by GetTip; the revive entry is at index 3, so stepping past it lands on index 4
    /// inside the array.
    /// </summary>
    private string[] m_genericTips = new string[]
    {
        "STR_FAILURETIP_WEAPONS_01",
        "STR_FAILURETIP_RELOAD_01",
        "STR_FAILURETIP_TARGETS_01",
        "STR_FAILURETIP_REVIVE_01",
        "STR_FAILURETIP_ARMOUR_01",
    };

    public GameDataFailureTips()
    {
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
    }

    public void Load(RenleRen kvs)
    {
        m_lastMissionFailed = kvs.GetString("FailureTips.LastMissionFailed", string.Empty);
        m_sameMissionFailedCount = kvs.GetInt("FailureTips.SameMissionFailed", 0);
        m_anyMissionFailedCount = kvs.GetInt("FailureTips.AnyMissionFailed", 0);
        m_genericTipCycleIdx = kvs.GetInt("FailureTips.GenericTipCycle", 0);
    }

    public void Save(RenleRen kvs)
    {
        kvs.SetString("FailureTips.LastMissionFailed", m_lastMissionFailed);
        kvs.SetInt("FailureTips.SameMissionFailed", m_sameMissionFailedCount);
        kvs.SetInt("FailureTips.AnyMissionFailed", m_anyMissionFailedCount);
        kvs.SetInt("FailureTips.GenericTipCycle", m_genericTipCycleIdx);
    }

    /// <summary>
    /// A success resets all failure counters; a failure always increments the overall count, and
    /// the same-mission count only grows for consecutive failures of one key.
    /// </summary>
    public void OnMissionEnded(bool completed)
    {
        GameDataChallenge gameChallenge = GameData.GetInstance().GetSelectedChallenge();
        string thisMission = string.Format("{0}-{1}", gameChallenge.GetLevel().GetID(), gameChallenge.GetID());
        if (completed)
        {
            m_anyMissionFailedCount = 0;
            m_sameMissionFailedCount = 0;
            m_lastMissionFailed = string.Empty;
        }
        else
        {
            ++m_anyMissionFailedCount;
            if (m_lastMissionFailed != thisMission)
            {
                m_lastMissionFailed = thisMission;
                m_sameMissionFailedCount = 1; // reset to 1 instead of 0 in case it was a surrender
            }
            else
            {
                ++m_sameMissionFailedCount;
            }
        }
    }

    /// <summary>
    /// Checks run in priority order, and the first match wins: last checkpoint, low structural
    /// integrity, frequent out-of-ammo, an outdated shield, several weakened enemies, and then more
    /// than two failures in a row once crafting is unlocked.
    /// </summary>
    public string GetTip()
    {
        if(Game.GetInstance().GetPlayer().HasPassedLastCheckpoint())
        {
            m_tipPortraitID = "lucius";
            return "STR_FAILURETIP_KNIGHTPOWER_01";
        }

        if (IsStructuralIntegrityLow())
        {
            m_tipPortraitID = "lucius";
            return "STR_FAILURETIP_INTEGRITY_01";
        }

        if (CheckTriggeredManyOutOfAmmo(CoreValues.Get().FailureTips.OutOfAmmoCount))
        {
            m_tipPortraitID = "lucius";
            return "STR_FAILURETIP_RELOAD_01";
        }

        // The 6 is the level gap between mission and shield that triggers the tip.
        if (CheckForLowLevelShield(6))
        {
            m_tipPortraitID = "lucius";
            return "STR_FAILURETIP_BETTERSHIELD_01";
        }

        if (CheckEnemyHealthPercentageUnder(CoreValues.Get().FailureTips.EnemiesHealthPercentage, 
            CoreValues.Get().FailureTips.EnemiesHealthPercentageUnitCount))
        {
            m_tipPortraitID = "lucius";
            bool choice = (UnityEngine.Random.Range(0, 2) == 0);
            return choice ? "STR_FAILURETIP_TARGETS_01" : "STR_FAILURETIP_TARGETS_02";
        }

        if (m_anyMissionFailedCount > 2 && GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Crafting))
        {
            m_tipPortraitID = "lucius";
            return "STR_FAILURETIP_BETTERGEAR_01";
        }

        // cycle through the generic tips
        ++m_genericTipCycleIdx;
        if (m_genericTipCycleIdx >= m_genericTips.Length)
        {
            m_genericTipCycleIdx = 0;
        }
        m_tipPortraitID = "lucius";

        // don't show the revive tip to a player that has no revives
        if (string.Equals(m_genericTips[m_genericTipCycleIdx], "STR_FAILURETIP_REVIVE_01") &&
            GameData.GetInstance().GetConsumables().Get(EConsumable.Revive).GetCount() <= 0)
        {
            ++m_genericTipCycleIdx;
        }

        return m_genericTips[m_genericTipCycleIdx];
    }

    public string GetTipPortraitID()
    {
        return m_tipPortraitID;
    }

    public bool IsLevelUnlocked(string levelID)
    {
        int levelIndex = GameData.GetInstance().GetLevelIndexByID(levelID);
        if (levelIndex >= 0)
        {
            GameDataLevel gameLevel = GameData.GetInstance().GetLevel(levelIndex);
            bool unlocked = gameLevel.GetChallenge(0).GetUnlocked();
            return unlocked;
        }

        return false;
    }

    public bool CheckForLowLevelShield(int levelsBelowMission)
    {
        // The shield tip is only offered once the first challenge of level RS03 is unlocked.
        if (!IsLevelUnlocked("RS03")) return false;

        var gameData = GameData.GetInstance();
        var gameChallenge = gameData.GetSelectedChallenge();
        var equippedShield = gameData.GetInventory().GetEquippedItem(ItemSlot.Shield);

        if (equippedShield != null)
        {
            int shieldLevel = equippedShield.GetLevel();
            int missionLevel = gameChallenge.GetEnemyLevel();
            // Fires when the enemy level exceeds the shield level by at least the given gap:
            // mission 20 against shield 14 triggers it with a gap of 6.
            if ((missionLevel - shieldLevel) >= levelsBelowMission) return true;
        }
        return false;
    }

    private bool CheckTriggeredManyOutOfAmmo(int manyCount)
    {
        int outOfAmmoCount = Game.GetInstance().GetOutOfAmmoCount();
        return outOfAmmoCount >= manyCount;
    }

    private bool CheckEnemyHealthPercentageUnder(float minHealthPercentage, int minUnitsUnderHealthPercentage)
    {
        List<AttackableObject> enemyObjects = new List<AttackableObject>();
        AttackableObjectManager.GetEnemyObjects(enemyObjects);
        int unitsUnderHealthPercentageCount = 0;
        foreach (AttackableObject ao in enemyObjects)
        {
            // Small humanoids, projectiles and destructible body parts are left out of the count.
            if(ao as AttackableSmallHumanoid == null && ao as AttackableProjectile == null && ao as AttackableDestructibleBodyPart == null)
            {
                // Computed as a 0 to 1 fraction, so the threshold from CoreValues is compared on
                // that scale.
                float hpPercentage = ao.GetHP() / ao.GetInitialHP();
                if (hpPercentage < minHealthPercentage)
                {
                    ++unitsUnderHealthPercentageCount;
                    if(unitsUnderHealthPercentageCount >= minUnitsUnderHealthPercentage)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    public bool IsStructuralIntegrityLow()
    {
        var gameData = GameData.GetInstance();
        GameDataPlayer player = gameData.GetPlayerData();
        var structuralIntegrity = player.GetStructuralIntegrity();
        
        // check structural integrity is critically low!!!
        if (structuralIntegrity < CoreValues.Get().StrInt.TFP)
        {
            return true;
        }

        return false;
    }
}
