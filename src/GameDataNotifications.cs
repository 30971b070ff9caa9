/*
 * Tracks per-category soft notification counters and a flag recording whether registration for
 * notifications was attempted, and passes notification requests on to PTNotifications. The
 * constructor builds one state per category, fills its display thresholds and registers Load and
 * Save with GameData. Load and Save use the same key scheme: a device ID prefix, the category name
 * and the field. Renaming an enum value therefore orphans its saved counters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameDataNotifications
{
    /// <summary>
    /// Count must stay after the real categories because it sizes the state array and bounds every
    /// loop. None sits after Count, so it has no state slot.
    /// </summary>
    public enum SoftNotificationMessage
    {
        Crafting,
        SupplyRun,
        Patrol,
        Repairs,

        Count,
        None
    }

    public class SoftNotificationState
    {
        /// <summary>
        /// Set only by the constructor and never saved, so changes here take effect without
        /// touching save data.
        /// </summary>
        public int[] aCallsBeforeNextDisplayed;
        public int numTimesDisplayed = 0;
        public int callsSinceLastDisplayed = 0;
    };

    public GameDataNotifications.SoftNotificationState[] m_softNotificationState;
    public bool m_hasAttemptedToRegister;

    public GameDataNotifications()
    {
        // Indexed by the enum's integer value. Looking up None here would go past the end of the
        // array.
        m_softNotificationState = new SoftNotificationState[(int)(SoftNotificationMessage.Count)];
        for (int i = 0; i < (int)(SoftNotificationMessage.Count); ++i)
        {
            m_softNotificationState[i] = new SoftNotificationState();
        }

        // on the SoftNotificationState class, this array is specifying the number
        // of times this type of notification can be called/queued before the popup
        // dialog is displayed.
        m_softNotificationState[(int)(SoftNotificationMessage.Crafting)].aCallsBeforeNextDisplayed = new int[] { 1, 5, 20, 50, 100, 200 };
        m_softNotificationState[(int)(SoftNotificationMessage.SupplyRun)].aCallsBeforeNextDisplayed = new int[] { 1, 8, 32, 64 };
        m_softNotificationState[(int)(SoftNotificationMessage.Patrol)].aCallsBeforeNextDisplayed = new int[] { 0, 3, 10, 50 };
        m_softNotificationState[(int)(SoftNotificationMessage.Repairs)].aCallsBeforeNextDisplayed = new int[] { 0 };

        // The states above are created before this call, so they already exist when Load or Save
        // later runs.
        GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);

        m_deviceID = string.Empty;
    }

    public void Load(RenleRen kvs)
    {
        // For example, Crafting with device ID "X" is stored under
        // "Notifications[X].Crafting.numTimesDisplayed".
        string root = "Notifications[" + m_deviceID + "].";
        for (int i = 0; i < (int)(SoftNotificationMessage.Count); ++i)
        {
            SoftNotificationState state = m_softNotificationState[i];
            SoftNotificationMessage n = (SoftNotificationMessage)i;
            // Missing keys fall back to 0, so a save without these entries starts both counters at
            // zero.
            state.numTimesDisplayed = kvs.GetInt(root + n.ToString() + ".numTimesDisplayed", 0);
            state.callsSinceLastDisplayed = kvs.GetInt(root + n.ToString() + ".callsSinceLastDisplayed", 0);                                            
        }
        // Read from the same key that Save writes, so the flag survives a save and load.
        m_hasAttemptedToRegister = kvs.GetBool(root + "HasAttemptedToRegister", false);
    }

    /// <summary>
    /// Must write exactly the keys Load reads, or the values will not round-trip.
    /// </summary>
    public void Save(RenleRen kvs)
    {
        string root = "Notifications[" + m_deviceID + "].";
        for (int i=0;i<(int)(SoftNotificationMessage.Count);++i)
        {
            SoftNotificationState state = m_softNotificationState[i];
            SoftNotificationMessage n = (SoftNotificationMessage)i;
            kvs.SetInt(root + n.ToString() + ".numTimesDisplayed", state.numTimesDisplayed);
            kvs.SetInt(root + n.ToString() + ".callsSinceLastDisplayed", state.callsSinceLastDisplayed);   
        }          
        kvs.SetBool(root + "HasAttemptedToRegister", m_hasAttemptedToRegister);         
    }
    
    public bool CheckIfSoftNotificationIsNeeded(SoftNotificationMessage message)
    {
        return false;
    }

    public void CreateNotification(string profileId, string androidTitle, string bodyText, string iosAction, DateTime fireDate, Dictionary<string, string> infoDict,
        string win10Profile = null, SoftNotificationMessage message = SoftNotificationMessage.None)
    {
        PTNotifications notifications = PTNotifications.GetInstance();
        // When no PTNotifications instance exists, nothing happens at all: no dialog, no save
        // request and no platform call.
        if (notifications != null)
        {
            if (!notifications.IsRegisteredForRemoteNotifications())
            {
                if (CheckIfSoftNotificationIsNeeded(message))
                {
                    UIDialog_SoftNotifications dialog = PTUIDialogManager.GetListedDialog("UIDialog_SoftNotifications") as UIDialog_SoftNotifications;
                    dialog.SetCategory(message);
                    UIActions.GetInstance().RequestDialog(dialog);
                }

                GameData.GetInstance().RequestSaveGame();
            }
            else
            {
                Debug.Log("GameDataNotifications: Can't create notification as not registered for notifications");
            }

            // A null bodyText skips the platform call. DoSoftNotificationRequest relies on this.
            if (bodyText != null)
                notifications.CreateNotification(profileId, androidTitle, bodyText, iosAction, fireDate, infoDict, win10Profile);
        }
    }

    // for when you want to display a soft message without actually
    // creating a notification
    public void DoSoftNotificationRequest(SoftNotificationMessage msg, string win10Profile = null)
    {
        // Passes a null bodyText, so only the soft-message path in CreateNotification runs.
        CreateNotification(null, null, null, null, DateTime.MinValue, null, win10Profile, msg);
    }

    public bool HasAttemptedToRegisterForNotifications() { return m_hasAttemptedToRegister; }
    /// <summary>
    /// Only changes the in-memory flag. It is written out on the next Save.
    /// </summary>
    public void SetHasAttemptedToRegisterForNotifications(bool hasAttempted) { m_hasAttemptedToRegister = hasAttempted; }

    /// <summary>
    /// Forms part of every save key prefix in Load and Save.
    /// </summary>
    string m_deviceID = string.Empty;

}
