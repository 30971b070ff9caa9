/*
 * Manages a timed crate-reward cycle in two modes, SupplyRun and ValourCrates, reading and writing
 * the player and multiplayer data held by GameData. Reset, CanReset and the reward-count helpers
 * choose between a fixed six-slot SupplyRun board and a Valour board sized by its reward set's
 * definition count. GetReward builds the RewardInstance for a slot, and the GetRandomRewardIndex
 * methods pick one remaining slot by weight through PTProbability. SetNextFreeSalvage restarts the
 * player's timer, saves and schedules a device notification, while CheckSalvageTeamAvailable shows
 * an in-game notice once per cycle.
 */
using Facebook.MiniJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class SupplyRun : MonoBehaviour
{
    [SerializeField]
    private SupplyRunScaner m_scaner;

    [SerializeField]
    private GameObject[] m_dropsites;

    /// <summary>
    /// Despite its prefix this is an instance field; it lets CheckSalvageTeamAvailable show its
    /// notice once, and SetNextFreeSalvage sets it back to true.
    /// </summary>
    bool s_canDisplayLocalNotification = true;

    /// <summary>
    /// For SupplyRun, the incremented seed changes what GetReward returns for the random slots 2
    /// and 3, and the collected flags are cleared. The reset time is stamped so that CanReset waits
    /// a full interval again. Any other mode resets the Valour chest counts to the current reward
    /// set's size. Nothing is saved here.
    /// </summary>
    public void Reset(SingleCrateScreen type)
    {
        var gameData = GameData.GetInstance();
        var playerData = gameData.GetPlayerData();

        if (type == SingleCrateScreen.SupplyRun)
        {
            int newSeed = playerData.GetSupplyRunSeed() + 1;
            playerData.SetSupplyRunSeed(newSeed);
            playerData.SetSalvageSpinCostIndex(0);

            bool[] rewardCollected = playerData.GetSupplyRunRewardCollected();
            for (int i = 0; i < rewardCollected.Length; i++)
            {
                rewardCollected[i] = false;
            }
            playerData.SetLastTimeSupplyRunReseted(PTAntiCheatTime.GetDeviceDateTimeUTC());
        }
        else
        {
            int rewardEntryCount = GetRewardEntryCount_Valor();
            playerData.ResetValorChestCounts(rewardEntryCount);
        }
    }

    /// <summary>
    /// Valour mode reads a flag on the multiplayer data, and gives false when that data is null;
    /// ValourCrateData.SetSeed raises this flag when the seed changes. SupplyRun needs
    /// SupplyRunInterval hours since the last reset and a stopped timer. With an interval of 8 and
    /// a last reset at 10:00 UTC, it gives true from 18:00, but only if the timer is not active.
    /// </summary>
    public static bool CanReset(SingleCrateScreen mode)
    {
        if(mode == SingleCrateScreen.ValourCrates)
        {
            var multiplayerData = GameData.GetInstance().GetMultiplayerData();
            return multiplayerData != null ? multiplayerData.GetFlagNeedToResetValourCrate() : false;
        }
        else
        {
            var gameData = GameData.GetInstance();
            var playerData = gameData.GetPlayerData();

            int supplyRunHour = CoreValues.Get().SupplyRunInterval;

            return PTAntiCheatTime.GetDeviceDateTimeUTC() >= playerData.GetLastTimeSupplyRunReseted().AddHours(supplyRunHour)
                && !playerData.GetSupplyRunTimer().IsActive();
        }
    }

    /// <summary>
    /// Completion time of the player's supply run timer, which SetNextFreeSalvage restarts.
    /// </summary>
    public static DateTime GetResetTime()
    {
        var playerData = GameData.GetInstance().GetPlayerData();
        return playerData.GetSupplyRunTimer().GetCompletionTime();
    }

    /// <summary>
    /// Clamped so that callers get zero rather than a negative span once the completion time has
    /// passed.
    /// </summary>
    public static TimeSpan GetLeftTime()
    {
        var thisTime = PTAntiCheatTime.GetDeviceDateTimeUTC();
        var resetTime = SupplyRun.GetResetTime();

        if (thisTime >= resetTime)
        {
            return TimeSpan.Zero;
        }

        return resetTime - thisTime;
    }

    /// <summary>
    /// Free salvage counts as available exactly when the supply run timer is not running.
    /// </summary>
    public static bool IsFreeSalvageAvailable()
    {
        var playerData = GameData.GetInstance().GetPlayerData();
        if (!playerData.GetSupplyRunTimer().IsActive())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The timer runs for SupplyRunInterval whole hours. The device notification must be created
    /// after the restart, because CreateDeviceNotification schedules it at the timer's completion
    /// time.
    /// </summary>
    public void SetNextFreeSalvage()
    {
        GameData gameData = GameData.GetInstance();
        GameDataPlayer playerData = gameData.GetPlayerData();
        playerData.RestartSupplyRunTimer(new TimeSpan(CoreValues.Get().SupplyRunInterval, 0, 0));
        gameData.RequestSaveGame();

        CreateDeviceNotification();

        s_canDisplayLocalNotification = true;
    }
    /// <summary>
    /// The scanner's object is activated first so that its Update, which drives the spin, runs.
    /// </summary>
    public void StartScanning()
    {
        m_scaner.gameObject.SetActive(true);

        m_scaner.StartScanning();
    }
    
    public void HideDropsites()
    {
        for (int i = 0; i < m_dropsites.Length; i++)
        {
            m_dropsites[i].SetActive(false);
        }
    }

    /// <summary>
    /// SupplyRun always has six slots. Valour uses the reward set's definition count; when that
    /// count is 0, for example with no multiplayer data or an unknown set, any collected count
    /// meets it and this returns true.
    /// </summary>
    public static bool IsCollectedAllRewards(SingleCrateScreen mode)
    {
        var maxSlot = 0;
        if (mode == SingleCrateScreen.SupplyRun)
        {
            maxSlot = 6;
        }
        else
        {
            maxSlot = GetRewardEntryCount_Valor();
        }
        return GetNumberCollectedRewards(mode) >= maxSlot;
    }

    /// <summary>
    /// Counts the true flags; Valour mode counts the chests flagged as fully collected.
    /// </summary>
    public static int GetNumberCollectedRewards(SingleCrateScreen mode)
    {
        bool[] rewardCollected;
        if (mode == SingleCrateScreen.SupplyRun)
        {
            rewardCollected = GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
        }
        else
        {
            rewardCollected = GameData.GetInstance().GetPlayerData().GetValourChestsFullyCollected();
        }

        int count = 0;
        for (int i = 0; i < rewardCollected.Length; i++)
        {
            if (rewardCollected[i])
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// A seed of -1 means the stored seed for the mode: the supply run seed, or the Valour medal
    /// seed, which is 0 without multiplayer data. SupplyRun slots 0, 1, 4 and 5 map to fixed
    /// entries 0 to 3 of "SupplyRunFixed" and ignore the seed. Slots 2 and 3 both call
    /// "SupplyRunRandom" with identical arguments. Valour passes the slot index straight to the
    /// crate's reward set. Any other index or mode returns null.
    /// </summary>
    public RewardInstance GetReward(int rewardIndex, int seed = -1, SingleCrateScreen mode = SingleCrateScreen.SupplyRun)
    {
        GameData gameData = GameData.GetInstance();
        GameDataPlayer playerData = gameData.GetPlayerData();
        RewardSystem rewardSystem = gameData.GetRewardSystem();
        int currentLevel = gameData.GetPlayerData().GetCurrentLevel();

        if (seed == -1)
        {
            if (mode == SingleCrateScreen.SupplyRun)
            {
                seed = playerData.GetSupplyRunSeed();
            }
            else
            {
                seed = GameData.GetInstance().GetMultiplayerData() != null ? GameData.GetInstance().GetMultiplayerData().GetValourMedalSeed() : 0;
            }
        }

        if (mode == SingleCrateScreen.SupplyRun)
        {
            if (rewardIndex == 0)
            {
                return rewardSystem.GetRewardInstance("SupplyRunFixed", null, currentLevel, 0, 0);
            }
            else if (rewardIndex == 1)
            {
                return rewardSystem.GetRewardInstance("SupplyRunFixed", null, currentLevel, 0, 1);
            }
            else if (rewardIndex == 2 ||
                rewardIndex == 3)
            {
                return rewardSystem.GetRewardInstance("SupplyRunRandom", null, currentLevel, seed, true);
            }
            else if (rewardIndex == 4)
            {
                return rewardSystem.GetRewardInstance("SupplyRunFixed", null, currentLevel, 0, 2);
            }
            else if (rewardIndex == 5)
            {
                return rewardSystem.GetRewardInstance("SupplyRunFixed", null, currentLevel, 0, 3);
            }
        }
        else if(mode == SingleCrateScreen.ValourCrates)
        {
            string rewardID = "unset";
            if(GameData.GetInstance().GetMultiplayerData() != null)
            {
                rewardID = GameData.GetInstance().GetMultiplayerData().GetValourCrateRewardID();
            }

            var instance = rewardSystem.GetRewardInstance(rewardID, null, currentLevel, seed, rewardIndex);

            return instance;
        }

        return null;
    }

    /// <summary>
    /// Reward definition count of the Valour crate's set. When there is no multiplayer data the
    /// lookup uses "unset", and a null set gives 0.
    /// </summary>
    public static int GetRewardEntryCount_Valor()
    {
        var rewardSystem = GameData.GetInstance().GetRewardSystem();

        var multiData = GameData.GetInstance().GetMultiplayerData();
        string rewardID = "unset";
        if (multiData != null)
        {
            rewardID = GameData.GetInstance().GetMultiplayerData().GetValourCrateRewardID();
        }

        var rewardSet = rewardSystem.GetRewardSet(rewardID);
        if(rewardSet != null)
        {
            return rewardSet.GetNumRewardDefs();
        }

        return 0;
    }

    /// <summary>
    /// Only uncollected slots get a pair, and each pair holds that slot's weight over the total
    /// weight of uncollected slots. For example, uncollected weights 2, 3 and 5 give 0.2, 0.3 and
    /// 0.5. The loop runs over the collected-flag array, so rewardInstances needs at least that
    /// many entries. When every slot is collected, the list passed on is empty.
    /// </summary>
    public int GetRandomRewardIndex_SupplyRun(RewardInstance[] rewardInstances)
    {
        bool[] rewardCollected = GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
        List<KeyValuePair<int, float>> probs = new List<KeyValuePair<int, float>>();
        float totalWeight = GetRewardsTotalWeight_SupplyRun(rewardInstances);
        for (int i = 0; i < rewardCollected.Length; i++)
        {
            if (!rewardCollected[i])
            {
                float itemWeight = rewardInstances[i].GetRewardDef().GetWeight();
                // GetChanceOfGettingItem returns a percentage, so dividing by 100 gives a fraction
                // again.
                KeyValuePair<int, float> kvp = new KeyValuePair<int, float>(i, GetChanceOfGettingItem(itemWeight, totalWeight) / 100.0f);
                probs.Add(kvp);
            }

        }
        return PTProbability.Random(probs);
    }

    /// <summary>
    /// A slot's base weight is what remains of its pool, which is the pool size minus the collected
    /// count. A collectable-token reward counts twice, and four times while the current collectable
    /// campaign has nothing collected. The divisor is the total from GetRewardsTotalWeight_Valour,
    /// which sums remaining pool sizes without the token multipliers.
    /// </summary>
    public int GetRandomRewardIndex_Valour(RewardInstance[] rewardInstances, int[] rewardCollectedCounts)
    {
        List<KeyValuePair<int, float>> probs = new List<KeyValuePair<int, float>>();
        float totalWeight = GetRewardsTotalWeight_Valour(rewardInstances, rewardCollectedCounts);
        for (int i = 0; i < rewardInstances.Length; i++)
        {
            int poolSize = rewardInstances[i].GetRewardDef().GetPoolSize();
            int numRemaining = poolSize - rewardCollectedCounts[i];
            if(numRemaining > 0)
            {
                float typeRemaining = numRemaining;

                bool isToken = rewardInstances[i].GetInstanceData() as RewardInstanceDataCollectableToken != null;
                if (isToken)
                {
                    typeRemaining *= 2;

                    var collecitbleCampaign = GameData.GetInstance().GetMultiplayerData().CurrentCollectableCampaign;
                    if(collecitbleCampaign != null && collecitbleCampaign.CurrentCollected == 0)
                    {
                        typeRemaining *= 2;
                    }
                }

                KeyValuePair<int, float> kvp = new KeyValuePair<int, float>(i, GetChanceOfGettingItem(typeRemaining, totalWeight) / 100.0f);
                probs.Add(kvp);
            }
        }

        return PTProbability.Random(probs);
    }

    /// <summary>
    /// Collects each UI entry's RewardInstance in order and delegates to the private overload.
    /// </summary>
    public float GetRewardsTotalWeight_SupplyRun(UISupplyRunReward[] UIRewards)
    {
        RewardInstance[] rewardInstances = new RewardInstance[UIRewards.Length];
        for (int i = 0; i < UIRewards.Length; i++)
        {
            rewardInstances[i] = UIRewards[i].RewardInstance;
        }
        return GetRewardsTotalWeight_SupplyRun(rewardInstances);
    }

    /// <summary>
    /// Walks the collected-flag array like GetRandomRewardIndex_SupplyRun, so both use the same
    /// slots and indexes.
    /// </summary>
    float GetRewardsTotalWeight_SupplyRun(RewardInstance[] rewardInstances)
    {
        bool[] rewardCollected = GameData.GetInstance().GetPlayerData().GetSupplyRunRewardCollected();
        float totalWeight = 0;
        for (int i = 0; i < rewardCollected.Length; i++)
        {
            if (!rewardCollected[i])
            {
                totalWeight += rewardInstances[i].GetRewardDef().GetWeight();
            }

        }
        return totalWeight;
    }

    /// <summary>
    /// Sums each slot's remaining pool. Slots whose collected count has reached or passed the pool
    /// size add nothing, so a total of 0 means no pool has anything left.
    /// </summary>
    float GetRewardsTotalWeight_Valour(RewardInstance[] rewardInstances, int[] collectedCounts)
    {
        float totalWeight = 0;
        for (int i = 0; i < collectedCounts.Length; i++)
        {
            int poolSize = rewardInstances[i].GetRewardDef().GetPoolSize();
            int numCollected = collectedCounts[i];

            if(numCollected < poolSize)
            {
                totalWeight += poolSize - numCollected;
            }
        }
        return totalWeight;
    }

    /// <summary>
    /// Percentage of the total weight; for example, 2 out of 8 gives 25. Under float division a
    /// zero total gives infinity, or NaN when the weight is also zero.
    /// </summary>
    public float GetChanceOfGettingItem(float itemWeight, float totalWeight)
    {
        return ((itemWeight / totalWeight) * 100f);
    }

    /// <summary>
    /// All three conditions must hold: the supply run can reset, the notice has not been shown this
    /// cycle, and the player has used the supply run before. Clearing the flag keeps later calls
    /// quiet until SetNextFreeSalvage sets it again.
    /// </summary>
    public void CheckSalvageTeamAvailable()
    {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

        if (CanReset(SingleCrateScreen.SupplyRun) && s_canDisplayLocalNotification  && playerData.HasUsedSupplyRunBefore())
        {
            CreateLocalNotification();
            s_canDisplayLocalNotification = false;
        }
    }

    /// <summary>
    /// Cancels any notification filed under "SupplyRun_Notification" with the same schedule-time
    /// string, then creates one for the timer's completion time. A fresh campaign ID is used for
    /// the analytics event.
    /// </summary>
    public static void CreateDeviceNotification()
    {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        DateTime scheduleTime = playerData.GetSupplyRunTimer().GetCompletionTime();

        string campaignID = Analytics.GenerateID();
        string type = "Supply Run";
        Dictionary<string, string> info = new Dictionary<string, string>();
        info["SupplyRun_Notification"] = scheduleTime.ToString();
        PTAnalytics.GetInstance().AddAnalyticsToInfoDict(info, type);

        // Clearing up all schedule of supply run
        PTNotifications notification = PTNotifications.GetInstance();
        notification.CancelNotification("SupplyRun_Notification", scheduleTime.ToString());

        GameData.GetInstance().GetNotifications().CreateNotification(
            "supplyrun",
            GameText.Get("STR_NOTIF_TITLE_SUPPLYRUN"),
            GameText.Get("STR_SUPPLY_RUN_NOTIFICATION_OS_TITLE"),
            GameText.Get("STR_SUPPLY_RUN_NOTIFICATION_SUBTEXT"),
            scheduleTime,
            info,
            "SupplyRun_Notification",
            GameDataNotifications.SoftNotificationMessage.None);

        PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(type, campaignID);
    }

    /// <summary>
    /// The cast throws InvalidCastException if the listed "UISimpleNotification" is not a
    /// UINotificationSimple.
    /// </summary>
    public void CreateLocalNotification()
    {
        UINotificationSimple uiNotif = (UINotificationSimple)PTUINotificationManager.GetListedNotification("UISimpleNotification");

        uiNotif.SetTitle(GameText.Get("STR_SUPPLY_RUN_NOTIFICATION_TITLE"));
        uiNotif.SetMessage(GameText.Get("STR_SUPPLY_RUN_NOTIFICATION_SUBTEXT"));


        PTUINotificationData uiNotificationData = new PTUINotificationData(uiNotif);
        PTUINotificationManager.QueueEntry(uiNotificationData);
    }

    public SupplyRunScaner GetScaner()
    {
        return m_scaner;
    }

    public GameObject[] GetDropsites()
    {
        return m_dropsites;
    }
}
