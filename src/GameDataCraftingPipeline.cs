/*
 * Holds one crafting job made up of a crafted item, a countdown timer, six ingredient slots, a
 * target sub-type and the hurry pricing data. A pipeline moves from empty (no item) to in progress
 * (item set, not completed) when StartPipeline runs. EndCrafting or a timer found at zero on Load
 * then makes it completed. Clear returns it to empty but keeps the unlocked flag and the duration.
 * Save and Load keep it in the key-value store under "Crafting.Pipeline" plus its index. Timer and
 * slot data are written only while an item exists. Starting a timed job also schedules a local
 * notification, and ending a paid job cancels it and may queue an in-game popup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class GameDataCraftingPipeline
{
    public const int NumSlots = 6;

    /// <summary>
    /// Derived in StartPipeline from the start cost and duration; zero marks an instant job, which
    /// EndCrafting uses to skip notifications.
    /// </summary>
    private float m_hardCostPerSecond;
    private GameDataTimer m_timer;
    private InventoryItem m_craftedItem;
    private bool m_unlocked;
    private bool m_craftingTimeMoreThanHurryThreshold;
    private bool m_completed;
    private bool m_qualityHigherThanExpected;
    /// <summary>
    /// Whole seconds given to StartPipeline; Clear leaves it untouched.
    /// </summary>
    private int m_duration;

    private ItemSubType m_targetSubType;
    private GameDataCraftingSlot[] m_slots;

    private string m_analyticsInstanceID;

    public GameDataCraftingPipeline()
    {
        m_slots = new GameDataCraftingSlot[NumSlots];
        m_timer = new GameDataTimer();
        for (int i = 0; i < NumSlots; ++i)
        {
            m_slots[i] = new GameDataCraftingSlot();
        }

        m_unlocked = false;

        // Passing false leaves the fresh timer as constructed instead of skipping it.
        Clear(false);
    }

    /// <summary>
    /// The timer is skipped only when clearTimer is true, which is how ClearPipeline calls it.
    /// m_unlocked and m_duration survive, so a cleared pipeline stays usable.
    /// </summary>
    public void Clear(bool clearTimer)
    {
        m_craftedItem = null;
        m_hardCostPerSecond = 0.0f;
        if (clearTimer)
        {
            m_timer.Skip();
        }
        m_craftingTimeMoreThanHurryThreshold = false;

        m_targetSubType = ItemSubType.None;

        for (int i = 0; i < NumSlots; ++i)
        {
            m_slots[i].UnassignItem();
        }

        m_completed = false;
        m_qualityHigherThanExpected = false;

        m_analyticsInstanceID = string.Empty;
    }

    public void Load(RenleRen kvs, int pipelineIndex)
    {
        string pipelineStr = "Crafting.Pipeline" + pipelineIndex;
        m_unlocked = kvs.GetBool(pipelineStr + ".Unlocked", false);
        m_analyticsInstanceID = kvs.GetString(pipelineStr + ".AnalyticsInstanceID", m_analyticsInstanceID);


        // An empty or missing string yields a fragment with no Item element, so the pipeline keeps
        // its cleared state.
        string itemStr = kvs.GetString(pipelineStr + ".Item", string.Empty);

        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("Root");
        doc.AppendChild(root);
        // The saved text is parsed as a fragment under a synthetic Root, so SelectSingleNode can
        // find a top-level Item element.
        XmlDocumentFragment docFrag = doc.CreateDocumentFragment();
        docFrag.InnerXml = itemStr;
        root.RemoveAll();
        root.AppendChild(docFrag);

        XmlElement itemElement = root.SelectSingleNode("Item") as XmlElement;
        if (itemElement != null)
        {
            InventoryItem item = new InventoryItem();
            // Every other field is restored only when the item parses; a bad item leaves the
            // pipeline empty.
            if (item.LoadFromXml(itemElement))
            {
                m_craftedItem = item;
                m_targetSubType = item.GetSubType();

                m_hardCostPerSecond = kvs.GetFloat(pipelineStr + ".HardCostPS", 0.0f);
                m_timer.Load(kvs, pipelineStr);
                m_craftingTimeMoreThanHurryThreshold = kvs.GetBool(pipelineStr + ".Hurry", false);
                m_qualityHigherThanExpected = kvs.GetBool(pipelineStr + ".QualityHigherThanExpected", false);
                m_duration = kvs.GetInt(pipelineStr + ".Duration", 0);

                for (int i = 0; i < NumSlots; ++i)
                {
                    m_slots[i].Load(kvs, pipelineStr, i);
                }

                // A job whose timer ran out while the game was closed comes back already
                // completed.
                m_completed = (GetTimeRemaining() == TimeSpan.Zero);
            }
        }
    }

    public void Save(RenleRen kvs, int pipelineIndex)
    {
        string pipelineStr = "Crafting.Pipeline" + pipelineIndex;

        XmlDocument doc = new XmlDocument();
        XmlElement itemElement = doc.CreateElement("Item");

        using (StringWriter stringWriter = new StringWriter())
        {
            using (XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter))
            {
                kvs.SetBool(pipelineStr + ".Unlocked", m_unlocked);
                kvs.SetString(pipelineStr + ".AnalyticsInstanceID", m_analyticsInstanceID);

                if (m_craftedItem != null)
                {
                    itemElement.RemoveAll();
                    m_craftedItem.SaveToXml(doc, itemElement);

                    // Empties the writer's buffer before the element is written, so itemStr holds
                    // only this item's XML.
                    stringWriter.GetStringBuilder().Length = 0;

                    itemElement.WriteTo(xmlWriter);
                    string itemStr = stringWriter.ToString();

                    kvs.SetString(pipelineStr + ".Item", itemStr);

                    kvs.SetFloat(pipelineStr + ".HardCostPS", m_hardCostPerSecond);
                    m_timer.Save(kvs, pipelineStr);
                    kvs.SetBool(pipelineStr + ".Hurry", m_craftingTimeMoreThanHurryThreshold);
                    kvs.SetBool(pipelineStr + ".QualityHigherThanExpected", m_qualityHigherThanExpected);
                    kvs.SetInt(pipelineStr + ".Duration", m_duration);
                    for (int i = 0; i < NumSlots; ++i)
                    {
                        m_slots[i].Save(kvs, pipelineStr, i);
                    }
                }
                else
                {
                    // Writing an empty item string is what makes Load treat this pipeline as empty
                    // next time; the stale timer and slot keys are left as they were.
                    kvs.SetString(pipelineStr + ".Item", string.Empty);
                }
            }
        }
    }

    public bool IsSlotAvailable(int slot)
    {
        // Available means unlocked by level rules and holding no item reference.
        return !IsSlotLocked(slot) && m_slots[slot].GetItem() == null;
    }

    public bool IsSlotLocked(int slot)
    {
        // CrSlots is indexed by slot number, so the table needs at least NumSlots entries. VIP
        // slots compare the player's VIP level with FL, and all other slots compare the crafting
        // level.
        var crSl = CoreValues.Get().CrSlots[slot];

        if (crSl.VIP)
        {
            GameDataPlayer player = GameData.GetInstance().GetPlayerData();
            return player.GetVIPLevel() < crSl.FL;
        }
        else
        {
            GameDataCrafting crafting = GameData.GetInstance().GetCraftingData();
            return crafting.GetCraftingLevel() < crSl.FL;
        }
    }

    public InventoryItem GetSlotItem(int slot)
    {
        return m_slots[slot].GetItem();
    }

    public void SetSlotItem(int slot, InventoryItem item)
    {
        m_slots[slot].AssignItem(item);
    }

    public ItemQuality GetSlotQuality(int slot)
    {
        return m_slots[slot].GetQuality();
    }

    public ItemSubType GetSlotSubType(int slot)
    {
        return m_slots[slot].GetSubType();
    }

    public InventoryItem GetCraftedItem()
    {
        return m_craftedItem;
    }

    public bool Completed()
    {
        return m_completed;
    }

    public bool IsQualityHigherThanExpected()
    {
        return m_qualityHigherThanExpected;
    }

    public void SetQualityHigherThanExpected(bool isHigher)
    {
        m_qualityHigherThanExpected = isHigher;
    }

    public ItemSubType GetTargetSubType()
    {
        return m_targetSubType;
    }

    public void SetTargetSubType(ItemSubType subType)
    {
        m_targetSubType = subType;
    }

    public bool IsUnlocked()
    {
        return m_unlocked;
    }

    public void Unlock()
    {
        m_unlocked = true;
    }

    public bool IsCraftingTimeMoreThanHurryThreshold()
    {
        return m_craftingTimeMoreThanHurryThreshold;
    }

    public TimeSpan GetTimeRemaining()
    {
        return m_timer.GetTimeRemaining();
    }

    public TimeSpan GetContinuousTimeRemaining()
    {
        return m_timer.GetContinuousTimeRemaining();
    }

    public int GetTimeRemainingInSeconds()
    {
        // Truncates toward zero: 2.9 s remaining gives 2.
        return (int)(GetTimeRemaining().Ticks / TimeSpan.TicksPerSecond);
    }

    /// <summary>
    /// The timer starts before the branch, so a zero duration starts an already-expired timer that
    /// the next UpdatePipelines ends. For timed jobs, HCF scales the average cost: hardCost 60 over
    /// 120 s with HCF 1.5 gives 0.75 per second. The hurry flag is set when the duration exceeds
    /// HT.
    /// </summary>
    public void StartPipeline(InventoryItem item, int hardCost, int timeToCompletion, int pipelineIndex)
    {
        m_craftedItem = item;
        m_timer.Begin(new TimeSpan(timeToCompletion * TimeSpan.TicksPerSecond));

        // Only timed jobs get a local notification and an analytics instance ID; zero-time jobs
        // zero their pricing instead.
        if(timeToCompletion > 0)
        {
            m_duration = timeToCompletion;
            m_hardCostPerSecond = CoreValues.Get().CrBase.HCF * ((float)hardCost / timeToCompletion);
            m_craftingTimeMoreThanHurryThreshold = timeToCompletion > CoreValues.Get().CrBase.HT;

            CreateLocalNotification(item, pipelineIndex, m_timer.GetCompletionTime());

            m_analyticsInstanceID = Analytics.GenerateID();
        }
        else
        {
            m_duration = 0;
            m_hardCostPerSecond = 0.0f;
            m_craftingTimeMoreThanHurryThreshold = false;
        }
        
        GameData.GetInstance().RequestSaveGame();
    }

    private void CreateLocalNotification(InventoryItem item, int pipelineIndex, DateTime fireDate)
    {
        //Build the message
        string notificationMessageBase = string.Empty;
        // Range with integer bounds excludes the maximum, so the suffix is 0, 1 or 2.
        int randomMessageIndex = UnityEngine.Random.Range(0, 3);

        if (item.IsWeapon())
        {
            string messageKey = string.Format("STRNOT_CRAFTING_WEAPON_{0}", randomMessageIndex);
            notificationMessageBase = GameText.Get(messageKey, false);
        }
        else
        {
            string messageKey = string.Format("STRNOT_CRAFTING_ARMOR_{0}", randomMessageIndex);
            notificationMessageBase = GameText.Get(messageKey, false);
        }

        string itemTitle = item.GetNameText_NoColour();
        string notificationID = Analytics.GenerateID();

        //Log an analytics event for this local notification
        string notName = "Forging Done";
        // The localized base text is expected to hold a {0} placeholder for the item name.
        string message = string.Format(notificationMessageBase, itemTitle);

        Dictionary<string, string> analyticsDict = new Dictionary<string, string>();
        // The pipeline index stored here under ForgingDone is the value EndCrafting later passes
        // to CancelNotification.
        analyticsDict["ForgingDone"] = pipelineIndex.ToString();
        PTAnalytics.GetInstance().AddAnalyticsToInfoDict(analyticsDict, notName);

        //Get notification title and application button text
        string titleText = DrateLin.Get("TextBlock_Main", "STR_NOTIF_TITLE_FORGING", false);
        string buttonText = DrateLin.Get("TextBlock_Main", "STR_NOTIFICATION_SLIDETO_CRAFT", false);

        GameData.GetInstance().GetNotifications().CreateNotification("forging", titleText, message, buttonText, fireDate, analyticsDict, "ForgingDone",
                                                                     GameDataNotifications.SoftNotificationMessage.Crafting);

        PTAnalytics.GetInstance().RecordEvent_NotificationSentLocal(notName, notificationID);
    }

    /// <summary>
    /// Marks the job completed and skips the timer, so the remaining time reads as zero.
    /// </summary>
    public void EndCrafting(int pipelineIndex)
    {
        InventoryItem item = GetCraftedItem();
        m_completed = true;
        m_timer.Skip();

        // Only paid (timed) jobs scheduled a notification, so only they cancel it and show the
        // popup.
        if (m_hardCostPerSecond > 0.0f)
        {
            PTUIScreen currentScreen = PTUIScreenManager.GetInstance().GetCurrentScreen();

            bool showNotification = true;
            if (currentScreen != null)
            {
                // Don't show notification if we are using forging screen.
                showNotification = (currentScreen.GetName() != "Crafting");
            }

            if (showNotification)
            {
                PTUINotification notification = PTUINotificationManager.GetListedNotification("UICraftingCompleteNotification");
                UICraftingCompleteNotificationData data = new UICraftingCompleteNotificationData(notification, item);
                PTUINotificationManager.QueueEntry(data);
            }

            // Also cancel notifier.
            PTNotifications.GetInstance().CancelNotification("ForgingDone", pipelineIndex.ToString());
        }
    }

    public GameDataCraftingSlot GetSlot(int slotIndex)
    {
        return m_slots[slotIndex];
    }

    public bool IsInProgress()
    {
        return (m_craftedItem != null) && !m_completed;
    }
    /// <summary>
    /// Ratio of remaining time to duration minus the offset, counting down from 1 to 0 rather than
    /// up: 30 s left of 120 with no offset gives 0.25.
    /// </summary>
    public float GetProgressFraction(float durationOffset)
    {
        var t = (float)m_timer.GetTimeRemaining().Ticks;
            
        return t/((m_duration-durationOffset)*TimeSpan.TicksPerSecond);
    }
    
    public float GetDuration()
    {
        return m_duration;
    }

    /// <summary>
    /// Tested by sub-type instead of item, so a slot restored by Load counts as filled even though
    /// GetItem then returns null.
    /// </summary>
    public bool DoesSlotContainItem(int slotIndex)
    {
        return m_slots[slotIndex].GetSubType() != ItemSubType.None;
    }

    public float GetHardCostPerSecond()
    {
        return m_hardCostPerSecond;
    }

    /// <summary>
    /// Filters by DoesSlotContainItem, so after a Load the list can hold null entries for restored
    /// slots.
    /// </summary>
    public List<InventoryItem> GetSlotItems()
    {
        List<InventoryItem> items = new List<InventoryItem>();
        for (int i = 0; i < NumSlots; ++i)
        {
            if (DoesSlotContainItem(i))
            {
                items.Add(m_slots[i].GetItem());
            }
        }

        return items;
    }

    public string GetAnalyticsInstanceID()
    {
        return m_analyticsInstanceID;
    }
}
