/*
 * Each instance is one configured intervention: its trigger conditions are tested through a shared
 * static table of check delegates indexed by trigger type, and when they pass, its action runs
 * through a second static table indexed by action type. UI code reports wargear slot, item and
 * equip events through the static setters, which store the state those checks read and ask
 * PTInterventionSystem to refresh. SetUpCheckAndActionFunctions must run before any condition
 * check or action, because both tables start out unset. Completion marks the intervention and any
 * registered non-repeating dependants as Done, clears an optional tutorial flag and requests a
 * save.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Public fields are set per instance in the editor, while the check and action tables and the
/// wargear selection state are static and shared by every instance.
/// </summary>
public class Intervention : PTUIIIntervention
{
    ///////////////////////////////////////////////////////////////////////////
    //
    //  Static stuff
    //
    ///////////////////////////////////////////////////////////////////////////
#region StaticStuff
    private static PTInterventionSystem.CheckIntervention[] s_checks = null;
    /// <summary>
    /// This table and s_checks above are both indexed by casting an enum value to int and are sized
    /// from the enum's value count. Both stay unset until SetUpCheckAndActionFunctions fills them.
    /// </summary>
    private static PTInterventionSystem.DoIntervention[] s_actions; // Used to enable a switch between multiple methods to happen when a condition is met

    /// <summary>
    /// Check_ItemSelected compares the trigger data with this item's subtype name. While it is
    /// null, ItemSelected fails and ItemNotSelected passes for any data.
    /// </summary>
    private static InventoryItem s_wargearItemSelected = null; // Used to allow the trigger conditions to only trigger if the player is selecting a particular item, or any item
    /// <summary>
    /// Check_ItemSlotSelected compares the trigger data with this enum's name, so with nothing
    /// selected only the data "None" matches.
    /// </summary>
    private static ItemSlot s_wargearSlotSelected = ItemSlot.None; // Used to allow the trigger conditions to only trigger if the player has a particular slot selected
    /// <summary>
    /// Check_ItemEquipped reads this and resets it to false, so one equip lets that condition pass
    /// for only one evaluation.
    /// </summary>
    private static bool s_wargearItemEquipped = false; // Used to trigger an intervention when the player equips an item

    /// <summary>
    /// The flag is set before the refresh so the re-evaluation it starts can already see the equip.
    /// </summary>
    public static void SetWargearItemEquipped()
    {
        s_wargearItemEquipped = true;
        PTInterventionSystem.Refresh();
    }

    /// <summary>
    /// Stores the slot and re-evaluates at once, so slot-based conditions react to each selection
    /// change.
    /// </summary>
    public static void SetWargearSlotSelected(ItemSlot slot)
    {
        s_wargearSlotSelected = slot;
        PTInterventionSystem.Refresh();
    }

    /// <summary>
    /// A null item is stored but starts no refresh, so deselecting only takes effect at the next
    /// refresh started elsewhere.
    /// </summary>
    public static void SetWargearItemSelected(InventoryItem item)
    {
        s_wargearItemSelected = item;
        if (item != null)
        {
            PTInterventionSystem.Refresh();
        }
    }

#endregion //StaticStuff

    ///////////////////////////////////////////////////////////////////////////
    //
    //  editor exposed vars
    //
    ///////////////////////////////////////////////////////////////////////////
    public int SaveID = 0; // Unique ID for all interventions across all platforms, for quotes
    /// <summary>
    /// Read only by LogMessageIfVerbose. Calls to PTInterventionSystem.Log made directly in this
    /// class ignore it.
    /// </summary>
    public bool Log = false; // Can be toggled to log debug to the console for this intervention. Ignored on production builds.
    /// <summary>
    /// TriggerActionNow only uses this when ActionType is PopupMessage.
    /// </summary>
    public bool FleetingArrow = false; // Indicate an on-screen arrow should be cleared on the next screen transition
    /// <summary>
    /// TriggerActionNow compares this with string.Empty, so only an empty string skips setting the
    /// flag.
    /// </summary>
    public string SetFlagOnDisplay = string.Empty; // String to indicate a flag to set to 'active' when this intervention triggers (if not blank)

    /// <summary>
    /// CheckConditionList evaluates this, and CheckTriggerConditions fails while it is null.
    /// GetTriggerScreen and GetTriggerPoint read its members without a null test, so they need it
    /// set.
    /// </summary>
    public ConditionsData TriggerConditions;
    /// <summary>
    /// Cast to int to select the delegate in s_actions. JumpToScreen and JumpBackToScreen are the
    /// two types reported by InterruptsScreenTransition.
    /// </summary>
    public InterventionActionType ActionType = InterventionActionType.NoAction;
    /// <summary>
    /// Passed unchanged to the action as dataString. Depending on the action it is the popup scene
    /// name, a dialog name, a screen name or a mission identifier.
    /// </summary>
    public string ActionData = string.Empty;
    /// <summary>
    /// Cleared only inside the non-repeating branch of TriggerCompletion, so a repeating
    /// intervention never clears it.
    /// </summary>
    public string ClearFlagOnComplete = string.Empty; // String to indicate a flag to set to 'inactive' when this intervention is considered complete (if not blank)

    /// <summary>
    /// When true, TriggerCompletion leaves Done, the clear flag and the dependants untouched but
    /// still requests a save. Any dependant with this set is also never marked done by another
    /// intervention.
    /// </summary>
    public bool Repeats = false; // Can the user dismiss the intervention and see it again?
    /// <summary>
    /// A When of Immediate completes the intervention inside TriggerActionNow, which reads this
    /// without a null test. Other trigger points go through CheckCompletionConditions.
    /// </summary>
    public ConditionsData CompletionConditions;

    /// <summary>
    /// Together with PreviouslyShownThisSession, this blocks both CheckTriggerConditions and
    /// TriggerActionNow for the rest of the session.
    /// </summary>
    public bool OnlyShowOnce = false; // Should the intervention be removed from the list after it has been active?

    ///////////////////////////////////////////////////////////////////////////
    //
    //  internal vars
    //
    ///////////////////////////////////////////////////////////////////////////
    [NonSerialized]
    public bool Done = false; // Flag in the logic that this intervention is never checked ever again, and should never appear
    /// <summary>
    /// Not serialized, so it starts false on each load. TriggerActionNow sets it after the first
    /// action run and passes the earlier value to the action as alreadyTriggered.
    /// Check_IsInterventionDone also counts it as done.
    /// </summary>
    [NonSerialized]
    public bool PreviouslyShownThisSession = false;

    /// <summary>
    /// Filled by RegisterAsCompletionDependent without a duplicate test. Entries are only marked
    /// Done when this intervention completes without Repeats, and the marking does not cascade to
    /// their own dependants or flags.
    /// </summary>
    List<Intervention> m_completionDependants = new List<Intervention>(); // This allows dependancy checks (e.g. if certain interventions triggered that then cannot be triggered, we want to mark them as done so that they do not trigger when they enter this intervention in the list)


    ///////////////////////////////////////////////////////////////////////////
    //
    //  Misc functions
    //
    ///////////////////////////////////////////////////////////////////////////

    public Intervention()
    {
    }

    /// <summary>
    /// Only the two jump action types report that they interrupt a screen transition, since those
    /// actions change screen themselves.
    /// </summary>
    public bool InterruptsScreenTransition()
    {
        return (ActionType == InterventionActionType.JumpToScreen) || (ActionType == InterventionActionType.JumpBackToScreen);
    }

    /// <summary>
    /// Builds a label such as "[JumpToScreen:Home]" for logs, and shows "--" in place of the data
    /// when ActionData is null.
    /// </summary>
    public string DebugName()
    {
        if (ActionData != null)
        { 
            return "[" + ActionType.ToString() + ":" + ActionData + "]";
        }
        return "[" + ActionType.ToString() + ":--]";
    }

    /// <summary>
    /// Reflects Done alone, so an intervention that was only shown this session still counts as not
    /// completed.
    /// </summary>
    public bool IsCompleted()
    {
        return Done;
    }

    /// <summary>
    /// The identifier is the decimal SaveID, so a SaveID of 42 gives "42".
    /// </summary>
    public string GetUniqueIdentifier()
    {
        return SaveID.ToString();
    }

    public InterventionActionType GetActionType()
    {
        return ActionType;
    }

    public string GetTriggerScreen()
    {
        return TriggerConditions.Screen;
    }

    public PTUIInterventionTriggerPoint GetTriggerPoint()
    {
        return TriggerConditions.When;
    }

    /// <summary>
    /// Like the trigger getters, this and GetCompletionPoint need CompletionConditions to be
    /// non-null.
    /// </summary>
    public string GetCompletionScreen()
    {
        return CompletionConditions.Screen;
    }

    public PTUIInterventionTriggerPoint GetCompletionPoint()
    {
        return CompletionConditions.When;
    }


    ///////////////////////////////////////////////////////////////////////////
    //
    //  CheckTriggerConditions and CheckCompletionConditions
    //
    ///////////////////////////////////////////////////////////////////////////

    public bool CheckTriggerConditions()
    {
        // The global switch, Done and the once-per-session gate are tested before any condition
        // delegate runs. That keeps side-effecting checks such as ItemEquipped or DealExpired from
        // firing for an intervention that cannot show anyway.
        if (GameData.GetInstance().InterventionsDisabled)
        {
            return false;
        }

        if (Done)
        {
            return false;
        }
        if (PreviouslyShownThisSession && OnlyShowOnce)
        {
            return false;
        }

        // Logged only when this instance's Log field is set.
        LogMessageIfVerbose("----Checking Conditions for trigger of: " + DebugName());

        if (!CheckConditionList(TriggerConditions))
        {
            return false;
        }
        
        LogMessageIfVerbose("---CheckTriggerConditions() returning true for: " + DebugName());
        return true;
    }


    /// <summary>
    /// Each trigger's delegate is called with its Data string, and the results are folded into both
    /// an "any passed" and an "all passed" flag. AnyOrAll then picks which flag counts, ignoring
    /// case. With results false and true, "Any" passes and "All" fails. An empty Triggers array
    /// passes "All" but fails "Any", and any other AnyOrAll value never passes. AnyOrAll must be
    /// non-null because ToLower is called on it.
    /// </summary>
    private bool CheckConditionList(ConditionsData conditionDataSet)
    {
        // A missing set or trigger array counts as unmet, so such an intervention can neither
        // trigger nor complete through its conditions.
        if ((conditionDataSet == null) || (conditionDataSet.Triggers == null))
        {
            return false;
        }

        // A set disabled for the running platform fails before any delegate is called.
        if (!IsAvailableOnThisPlatform(conditionDataSet))
        {
            return false;
        }

        bool triggerOnAnyMode = ( conditionDataSet.AnyOrAll.ToLower() == "any" );
        bool triggerOnAllMode = ( conditionDataSet.AnyOrAll.ToLower() == "all" );

        // The loop never stops early, so every check runs each time, including those that consume
        // state or have side effects, and every result is logged.
        bool allSatisfied = true;
        bool anySatisfied = false;
        for (int i = 0; i < conditionDataSet.Triggers.Length; i++)
        {
            // Each trigger type used in the data needs a delegate assigned in
            // SetUpCheckAndActionFunctions, since the entry is invoked directly.
            if (!s_checks[(int)conditionDataSet.Triggers[i].TriggerType].Invoke(conditionDataSet.Triggers[i].Data))
            {
                LogMessageIfVerbose("--- CONDITION CHECK: xFAILEDx: " + conditionDataSet.Triggers[i].TriggerType.ToString() + ". " + DebugName());
                allSatisfied = false;
            }
            else
            {
                LogMessageIfVerbose("--- CONDITION CHECK: -PASSED-: " + conditionDataSet.Triggers[i].TriggerType.ToString() + ". " + DebugName());
                anySatisfied = true;
            }
        }
        bool bTriggerNow = false;
        if ((triggerOnAnyMode && anySatisfied) || (triggerOnAllMode && allSatisfied))
        {
            bTriggerNow = true;
        }
        return bTriggerNow;        
    }

    /// <summary>
    /// Only the platforms listed in the switch are tested against the DisableOnPlatforms list. Any
    /// other runtime, and any null or empty list, leaves the set available. The Windows desktop
    /// player is matched under the name "Facebook".
    /// </summary>
    private bool IsAvailableOnThisPlatform(ConditionsData conditionDataSet)
    {
        if (!string.IsNullOrEmpty(conditionDataSet.DisableOnPlatforms))
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer: return IsAvailableOnPlatform(conditionDataSet.DisableOnPlatforms, "iOS");
                case RuntimePlatform.tvOS: return IsAvailableOnPlatform(conditionDataSet.DisableOnPlatforms, "tvOS");
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerARM: return IsAvailableOnPlatform(conditionDataSet.DisableOnPlatforms, "Win10");
                case RuntimePlatform.WindowsPlayer: return IsAvailableOnPlatform(conditionDataSet.DisableOnPlatforms, "Facebook");
                case RuntimePlatform.Android: return IsAvailableOnPlatform(conditionDataSet.DisableOnPlatforms, "Android");
            }
        }
        return true;
    }

    /// <summary>
    /// The list is split on commas with no trimming, and Contains matches exactly and
    /// case-sensitively. For "iOS, Android" the entries are "iOS" and " Android", so Android stays
    /// enabled.
    /// </summary>
    private bool IsAvailableOnPlatform(string platformsList, string platformName)
    {
        List<string> disabledPlatforms = new List<string>(platformsList.Split(','));
        if (disabledPlatforms.Contains(platformName))
        {
            return false;
        }
        return true;
    }

    ///////////////////////////////////////////////////////////////////////////
    //
    //  TriggerActionNow, TriggerCompletion, CheckCompletionConditions
    //
    ///////////////////////////////////////////////////////////////////////////
    public bool TriggerActionNow(PTUIIInterventionData data)
    {
        // The once-per-session gate is repeated here because this method can be called without a
        // preceding CheckTriggerConditions.
        if (PreviouslyShownThisSession && OnlyShowOnce)
        {
            PTInterventionSystem.Log("---TriggerActionNow(): Returning false as this was previously shown and is set to only show once per session: " + DebugName());
            return false;
        }
        PTInterventionSystem.Log("---TriggerActionNow(): Triggering intervention: " + DebugName());

        // The tutorial flag is set before the action runs, so the action and any later flag checks
        // already see it active.
        if (SetFlagOnDisplay != string.Empty)
        {
            WargearTutorialsChecker.SetTutorialFlag(SetFlagOnDisplay);
        }

        // The action receives the value from before this run, so it can tell a repeat within the
        // session from the first showing. The flag is only set afterwards.
        s_actions[(int)ActionType].Invoke(ActionData, data, PreviouslyShownThisSession);

        PreviouslyShownThisSession = true;

        // Immediate completion runs after the action and after PreviouslyShownThisSession is set,
        // so a one-shot popup is marked Done as soon as it is shown.
        if (CompletionConditions.When == PTUIInterventionTriggerPoint.Immediate)
        {
            TriggerCompletion();
        }

        // Hack to get a non-functional arrow off the screen when the player taps anywhere, or moves to another screen
        if ((ActionType == InterventionActionType.PopupMessage) && (FleetingArrow))
        {
            PTInterventionSystem.ClearArrowOnNextScreenTransition();
        }
        return true;
    }

    /// <summary>
    /// Unlike the trigger check, this tests neither Done nor the session flags. Only the global
    /// switch and the completion condition list decide.
    /// </summary>
    public bool CheckCompletionConditions()
    {
        if (GameData.GetInstance().InterventionsDisabled)
        {
            return false;
        }

        if (!CheckConditionList(CompletionConditions))
        {
            return false;
        }

        PTInterventionSystem.Log("---CheckCompletionConditions() returning true for intervention: " + DebugName());
        return true;
    }

    /// <summary>
    /// The save is requested on both paths, including when Repeats skips every state change.
    /// </summary>
    public void TriggerCompletion()
    {
        if (!Repeats)
        {
            Done = true;
            PTInterventionSystem.Log("Marking intervention done: " + DebugName());

            if (ClearFlagOnComplete != string.Empty)
            {
                WargearTutorialsChecker.ClearTutorialFlag(ClearFlagOnComplete);
            }

            // Null entries and repeating dependants are skipped. The rest get Done set directly,
            // without their own TriggerCompletion, so their clear flags and dependants are not
            // processed.
            if (m_completionDependants != null && m_completionDependants.Count > 0)
            {
                foreach(Intervention iDependant in m_completionDependants)
                {
                    if ((iDependant != null) && (!iDependant.Repeats))
                    {
                        iDependant.Done = true;
                        PTInterventionSystem.Log("Marking DEPENDENT intervention done: " + iDependant.DebugName());
                    }
                }
            }
        }

        GameData.GetInstance().RequestSaveGame();
    }

    ///////////////////////////////////////////////////////////////////////////
    //
    //  CheckIntervention and DoIntervention functions
    //
    ///////////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Set up any additional arrays needed by the intervention system
    /// </summary>
    public void SetUpCheckAndActionFunctions()
    {
        // Each table has one slot per enum value, for example 70 trigger types give 70 slots. The
        // assignments are made by enum value, so their order does not matter, and any type not
        // assigned keeps a null slot.
        s_checks = new PTInterventionSystem.CheckIntervention[Enum.GetValues(typeof(InterventionTriggerType)).Length];
        s_checks[(int)InterventionTriggerType.MissionSelected] = Check_MissionSelected;
        s_checks[(int)InterventionTriggerType.MissionCompleted] = Check_MissionCompleted;
        s_checks[(int)InterventionTriggerType.MissionUnlocked] = Check_MissionUnlocked;
        s_checks[(int)InterventionTriggerType.ChapterSelected] = Check_ChapterSelected;
        s_checks[(int)InterventionTriggerType.ChapterNotSelected] = Check_ChapterNotSelected;
        s_checks[(int)InterventionTriggerType.ChapterCompleted] = Check_ChapterCompleted;
        s_checks[(int)InterventionTriggerType.ChapterUnlocked] = Check_ChapterUnlocked;
        s_checks[(int)InterventionTriggerType.ChapterGateLocked] = Check_ChapterGateLocked;
        s_checks[(int)InterventionTriggerType.PlayerLessThanRequiredLevel] = Check_PlayerLessThanRequiredLevel;
        s_checks[(int)InterventionTriggerType.VIP] = Check_VIP;
        s_checks[(int)InterventionTriggerType.Facebook] = Check_Facebook;
        s_checks[(int)InterventionTriggerType.Twitter] = Check_Twitter;
        s_checks[(int)InterventionTriggerType.ReceiveUpdates] = Check_ReceiveUpdates;
        s_checks[(int)InterventionTriggerType.CraftingItemsAvailable] = Check_CraftingItemsAvailable;
        s_checks[(int)InterventionTriggerType.ItemSlotSelected] = Check_ItemSlotSelected;
        s_checks[(int)InterventionTriggerType.ItemSlotNotSelected] = Check_ItemSlotNotSelected;
        s_checks[(int)InterventionTriggerType.ItemSelected] = Check_ItemSelected;
        s_checks[(int)InterventionTriggerType.ItemNotSelected] = Check_ItemNotSelected;
        s_checks[(int)InterventionTriggerType.ItemEquipped] = Check_ItemEquipped;
        s_checks[(int)InterventionTriggerType.CraftingSlotsFilled] = Check_CraftingSlotsFilled;
        s_checks[(int)InterventionTriggerType.CraftingLevelBelowThreshold] = Check_CraftingLevelBelowThreshold;
        s_checks[(int)InterventionTriggerType.StructuralIntegrityBelowThreshold] = Check_StructuralIntegrityBelowThreshold;
        s_checks[(int)InterventionTriggerType.SupplyRunNotSeen] = Check_SupplyRunNotSeen;
        s_checks[(int)InterventionTriggerType.SupplyRunFirstTime] = Check_SupplyRunFirstTime;
        s_checks[(int)InterventionTriggerType.SupplyRunMode_Regular] = Check_SupplyRunMode_Regular;
        s_checks[(int)InterventionTriggerType.SupplyRunMode_Valor] = Check_SupplyRunMode_Valor;
        s_checks[(int)InterventionTriggerType.NameNotEntered] = Check_NameNotEntered;
        s_checks[(int)InterventionTriggerType.GearScoreOKForMission] = Check_GearScoreOKForMission;
        s_checks[(int)InterventionTriggerType.GearScoreNotOKForMission] = Check_GearScoreNotOKForMission;
        s_checks[(int)InterventionTriggerType.CanAutoEquipFullyForMission] = Check_CanAutoEquipFullyForMission;
        s_checks[(int)InterventionTriggerType.CannotAutoEquipFullyForMission] = Check_CannotAutoEquipFullyForMission;
        s_checks[(int)InterventionTriggerType.SalvageTeamNotAvailable] = Check_SalvageTeamNotAvailable;
        s_checks[(int)InterventionTriggerType.InterventionDone] = Check_IsInterventionDone;
        s_checks[(int)InterventionTriggerType.InterventionNotDone] = Check_IsInterventionNotDone;
        s_checks[(int)InterventionTriggerType.LowItems] = Check_LowItems;
        s_checks[(int)InterventionTriggerType.LowOre] = Check_LowOre;
        s_checks[(int)InterventionTriggerType.LowXP] = Check_LowXP;
        s_checks[(int)InterventionTriggerType.ReviveAvailable] = Check_ReviveAvailable;
        s_checks[(int)InterventionTriggerType.InventoryNotFull] = Check_InventoryNotFull;
        s_checks[(int)InterventionTriggerType.CraftedItemReady] = Check_CraftedItemReady;
        s_checks[(int)InterventionTriggerType.CraftedItemNotReady] = Check_CraftedItemNotReady;
        s_checks[(int)InterventionTriggerType.CraftPipelineInProgress] = Check_CraftPipelineInProgress;
        s_checks[(int)InterventionTriggerType.CraftPipelineNotInProgress] = Check_CraftPipelineNotInProgress;
        s_checks[(int)InterventionTriggerType.IsCraftItemTypeSelected] = Check_IsCraftItemTypeSelected;
        s_checks[(int)InterventionTriggerType.DealActive] = Check_DealActive;
        s_checks[(int)InterventionTriggerType.DealExpired] = Check_DealExpired;
        s_checks[(int)InterventionTriggerType.UpgradesUnlocked] = Check_UpgradesUnlocked;
        s_checks[(int)InterventionTriggerType.UpgradeRequiredForMission] = Check_UpgradeRequiredForMission;
        s_checks[(int)InterventionTriggerType.ForgeModeUpgrading] = Check_ForgeModeUpgrading;
        s_checks[(int)InterventionTriggerType.ForgeModeForging] = Check_ForgeModeForging;
        s_checks[(int)InterventionTriggerType.ScrappingUnlocked] = Check_ScrappingUnlocked;
        s_checks[(int)InterventionTriggerType.EventsAvailable] = Check_EventsAvailable;
        s_checks[(int)InterventionTriggerType.MultiplayerAvailable] = Check_MultiplayerAvailable;
        s_checks[(int)InterventionTriggerType.SupplyDropClaimed] = Check_SupplyDropClaimed;
        s_checks[(int)InterventionTriggerType.InterventionFlagActive] = Check_InterventionFlagActive;
        s_checks[(int)InterventionTriggerType.InterventionFlagNotActive] = Check_InterventionFlagNotActive;
        // This trigger passes for any data, so an "All" set that contains only it always holds.
        s_checks[(int)InterventionTriggerType.Check_Always] = (x) => { return true; };
        s_checks[(int)InterventionTriggerType.HoldLCtrl] = Check_HoldLCtrl;
        s_checks[(int)InterventionTriggerType.ExistingCustomer] = Check_ExistingCustomer;
        s_checks[(int)InterventionTriggerType.NotExistingCustomer] = Check_NotExistingCustomer;
        s_checks[(int)InterventionTriggerType.EventIsMultiplayer] = Check_EventIsMultiplayer;
        s_checks[(int)InterventionTriggerType.IAPUnlocked] = Check_IAPUnlocked;
        s_checks[(int)InterventionTriggerType.MultiplayerUnlocked] = Check_MultiplayerUnlocked;
        s_checks[(int)InterventionTriggerType.MultiplayerBattlesEntered] = Check_MultiplayerBattlesEntered;
        s_checks[(int)InterventionTriggerType.MultiplayerBattlesWon] = Check_MultiplayerBattlesWon;
        s_checks[(int)InterventionTriggerType.MultiplayerBattlesLost] = Check_MultiplayerBattlesLost;
        s_checks[(int)InterventionTriggerType.MultiplayerTutCompleted] = Check_MultiplayerTutCompleted;
        s_checks[(int)InterventionTriggerType.ValorChestClaimed] = Check_ValorChestClaimed;
        s_checks[(int)InterventionTriggerType.ValorChestDataAvailable] = Check_ValorChestDataAvailable;
        s_checks[(int)InterventionTriggerType.PlatformNotFacebookGameroom] = Check_PlatformNotFacebookGameroom; 
        s_checks[(int)InterventionTriggerType.PlatformNotTVOS] = Check_PlatformNotTVOS;
        
        // Rebuilt on every call, replacing delegates bound to an earlier instance with ones bound
        // to this one.
        s_actions = new PTInterventionSystem.DoIntervention[Enum.GetValues(typeof(InterventionActionType)).Length];
        s_actions[(int)InterventionActionType.PopupMessage] = DoAction_InterventionPopup;
        s_actions[(int)InterventionActionType.ShowDialog_RuntimeName] = DoAction_Dialog;
        s_actions[(int)InterventionActionType.ShowDialog_DefinitionName] = DoAction_DialogByDefinition;
        s_actions[(int)InterventionActionType.JumpToScreen] = DoAction_JumpToScreen;
        s_actions[(int)InterventionActionType.JumpBackToScreen] = DoAction_JumpBackToScreen;
        s_actions[(int)InterventionActionType.PlayMusic] = DoAction_PlayMusic;
        s_actions[(int)InterventionActionType.SetSelectedMission] = DoAction_SetSelectedMission;
        s_actions[(int)InterventionActionType.SetSelectedMissionAndForce] = DoAction_SetSelectedMissionAndForce;
        s_actions[(int)InterventionActionType.GoToNextLockedChapterGate] = DoAction_GoToNextLockedChapterGate;
        s_actions[(int)InterventionActionType.GoToAppStoreRating] = DoAction_GoToAppStoreRating;
        // The no-op keeps the default NoAction type dispatchable, so such an intervention can
        // still set flags and complete.
        s_actions[(int)InterventionActionType.NoAction] = (x, y, z) => { return; };
    }

    /// <summary>
    /// Dependants are stored in call order, and the same intervention can be added more than once.
    /// </summary>
    public void RegisterAsCompletionDependent(Intervention dependant)
    {
        m_completionDependants.Add(dependant);
    }

    // Trigger checks
    private bool Check_MissionSelected(string level)
    {
        // The data is a level identifier. Its index is compared with the mission currently
        // selected on the missions screen.
        int iNumLevels = GameData.GetInstance().GetLevelIndexByID(level);
        return iNumLevels == UIActions_Missions.GetInstance().GetSelectedMissionIndex();
    }
    
    private bool Check_MissionUnlocked(string level)
    {
        int levelIndex = GameData.GetInstance().GetLevelIndexByID(level);
        bool showLockedAnimation = false;
        // The animation flag is required by the unlock query, but its result is not used here.
        return GameDataUnlocking.GetLevelUnlocked(levelIndex, ref showLockedAnimation);
    }

    private bool Check_MissionCompleted(string level)
    {
        int iNumLevels = GameData.GetInstance().GetLevelIndexByID(level);
        return GameDataUnlocking.GetLevelCompleted(iNumLevels);
    }

    /// <summary>
    /// A found chapter matches when DisplayedChapter equals its index less one, for example index 3
    /// matches DisplayedChapter 2. An unknown identifier (index -1) is then tried as the patrols
    /// identifier.
    /// </summary>
    private bool Check_ChapterSelected(string requestedChapterName)
    {
        UIScreen_CampaignMap campaignMap = UIScreen_CampaignMap.GetInstance();
        int iNumChapters = GameData.GetInstance().GetChapterIndexByID(requestedChapterName);
        if (iNumChapters != -1)
        { 
            return campaignMap.DisplayedChapter == iNumChapters - 1;
        }
        else
        { 
            // might be selecting a patrol
            if (requestedChapterName == GameData.GetInstance().GetPatrols().GetID())
            {
                return campaignMap.DisplayedChapterIsPatrols;
            }
        }
        return false;
    }

    /// <summary>
    /// Because of the fallbacks in Check_ChapterSelected, an unrecognised chapter name makes this
    /// condition pass.
    /// </summary>
    private bool Check_ChapterNotSelected(string chapter)
    {
        return !Check_ChapterSelected(chapter);
    }

    private bool Check_ChapterUnlocked(string chapter)
    {
        int iNumChapters = GameData.GetInstance().GetChapterIndexByID(chapter);
        bool showLockedAnimation = false;
        return GameDataUnlocking.GetChapterUnlocked(iNumChapters, ref showLockedAnimation);
    }

    private bool Check_ChapterCompleted(string chapter)
    {
        int iNumChapters = GameData.GetInstance().GetChapterIndexByID(chapter);
        return GameDataUnlocking.GetAllChapterLevelsCompleted(iNumChapters);
    }

    /// <summary>
    /// The data is ignored. The check passes when a locked chapter lies inside the chapter count,
    /// every level of the chapter before it is completed, and the unlock query still reports it
    /// locked. For example, next locked 4 of 6 chapters, with chapter 3 completed and chapter 4 not
    /// yet unlocked, passes.
    /// </summary>
    private bool Check_ChapterGateLocked(string chapter)
    {
        int nextLockedChapterIndex = GameDataUnlocking.GetNextLockedChapter();
        if ((nextLockedChapterIndex < GameData.GetInstance().GetNumChapters()) &&
            GameDataUnlocking.GetAllChapterLevelsCompleted(nextLockedChapterIndex - 1))
        {
            bool showLockedAnimation = false;
            bool isNowReallyUnlocked = GameDataUnlocking.GetChapterUnlocked(nextLockedChapterIndex, ref showLockedAnimation);
            return !isNowReallyUnlocked;
        }
        return false;
    }

    /// <summary>
    /// The data must parse as an integer, because int.Parse throws otherwise. The comparison is
    /// strict, so data "5" fails once the player reaches level 5.
    /// </summary>
    private bool Check_PlayerLessThanRequiredLevel(string data)
    {
        int playerLevelRequired = int.Parse(data);
        return GameData.GetInstance().GetPlayerData().GetCurrentLevel() < playerLevelRequired;
    }

    /// <summary>
    /// The data is ignored. The check passes only while the player's VIP level is exactly 0.
    /// </summary>
    private bool Check_VIP(string data)
    {
        return GameData.GetInstance().GetPlayerData().GetVIPLevel() == 0;
    }

    /// <summary>
    /// This check and the two after it pass while the corresponding social or updates setting is
    /// still unset.
    /// </summary>
    private bool Check_Facebook(string data)
    {
        return !GameData.GetInstance().GetSettings().FacebookLoginRewarded;
    }

    private bool Check_Twitter(string data)
    {
        return !GameData.GetInstance().GetSettings().TwitterLoginDone;
    }

    private bool Check_ReceiveUpdates(string data)
    {
        return !GameData.GetInstance().GetSettings().ReceiveUpdates;
    }

    private bool Check_CraftingItemsAvailable(string data)
    {
        // Passing true to the inventory query gives the list used for crafting, and any non-empty
        // list passes.
        return GameData.GetInstance().GetInventory().GetItemListForCrafting(true).Count > 0;
    }

    private bool Check_ItemSlotSelected(string data)
    {
        return (data == s_wargearSlotSelected.ToString());
    }

    private bool Check_ItemSlotNotSelected(string data)
    {
        return !Check_ItemSlotSelected(data);
    }

    private bool Check_ItemSelected(string data)
    {
        bool result = false; 
        if (s_wargearItemSelected != null)
        { 
            result = (data == s_wargearItemSelected.GetSubType().ToString());
        }
        return result;
    }

    private bool Check_ItemNotSelected(string data)
    {
        return !Check_ItemSelected(data);
    }

    private bool Check_ItemEquipped(string data)  // only true the first time after equipping an item, and not else after
    {
        bool result = s_wargearItemEquipped;
        s_wargearItemEquipped = false;
        return result;
    }

    /// <summary>
    /// Fails when no pipeline is selected (index -1). Otherwise the filled slot count must equal
    /// the data exactly, so "2" fails with 3 slots filled.
    /// </summary>
    private bool Check_CraftingSlotsFilled(string data)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int currentlySelectedPipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        if (currentlySelectedPipelineIndex == -1)
        {
            return false;
        }
        int slotsUsedRequired = int.Parse(data);
        return craftingData.GetNumFilledCraftingSlots(currentlySelectedPipelineIndex) == slotsUsedRequired;
    }

    /// <summary>
    /// Passes when the crafting level plus the data threshold is below the player level. For
    /// example, crafting level 5 with threshold 3 against player level 9 gives 8 &lt; 9, which
    /// passes.
    /// </summary>
    private bool Check_CraftingLevelBelowThreshold(string data)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int craftingPenaltyThreshold = int.Parse(data);
        return ((craftingData.GetCraftingLevel() + craftingPenaltyThreshold) < GameData.GetInstance().GetPlayerData().GetCurrentLevel());
    }

    private bool Check_StructuralIntegrityBelowThreshold(string data)
    {
        return GameData.GetInstance().GetPlayerData().IsStructuralIntegrityBelowPenaltyThreshold();
    }

    private bool Check_SupplyRunNotSeen(string data)
    {
        return !UIScreen_SupplyRun.HasBeenSeen();
    }

    public bool Check_SupplyRunFirstTime(string data)
    {
        // The && only consults the player's supply run history when the screen has not been seen.
        bool result = (Check_SupplyRunNotSeen(data) && (!GameData.GetInstance().GetPlayerData().HasUsedSupplyRunBefore()));        
        return result;
    }

    public bool Check_SupplyRunMode_Regular(string data)
    {
        return UIScreen_SupplyRun.GetCurrentMode() == SingleCrateScreen.SupplyRun;
    }

    public bool Check_SupplyRunMode_Valor(string data)
    {
        return UIScreen_SupplyRun.GetCurrentMode() == SingleCrateScreen.ValourCrates;
    }

    private bool Check_NameNotEntered(string data)
    {
        GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
        return (!playerData.GetDoneNameEntry());
    }

    /// <summary>
    /// All four gear-score and auto-equip checks fail in the Normal and Multiplayer wargear modes.
    /// So a check and its "not" partner can both be false there rather than being exact opposites.
    /// </summary>
    private bool Check_GearScoreOKForMission(string data)
    { 
        if ((UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal) || (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer))
        {
            return false;
        }
        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        return wargearAdvisor.CanPlayerEnterMission();
    }

    private bool Check_GearScoreNotOKForMission(string data)
    {
        if ((UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal) || (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer))
        {
            return false;
        }
        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        return !wargearAdvisor.CanPlayerEnterMission();
    }

    private bool Check_CanAutoEquipFullyForMission(string data)
    {
        if ((UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal) || (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer))
        {
            return false;
        }
        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        // The true argument to CanAutoEquip is what separates this full auto-equip test from other
        // uses of the advisor.
        return wargearAdvisor.CanAutoEquip(true);
    }

    private bool Check_CannotAutoEquipFullyForMission(string data)
    {
        if ((UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Normal) || (UIActions.GetInstance().GetWargearScreenMode() == WargearScreenMode.Multiplayer))
        {
            return false;
        }
        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        return !wargearAdvisor.CanAutoEquip(true);
    }

    private bool Check_SalvageTeamNotAvailable(string data)
    {
        return !SupplyRun.IsFreeSalvageAvailable();
    }

    /// <summary>
    /// The data is the identifier of another intervention, and the result of the lookup is cast and
    /// read without a null test. Being shown this session counts as done, so this condition can
    /// pass before that intervention completes.
    /// </summary>
    private bool Check_IsInterventionDone(string data)
    {
        Intervention requestedIntervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention(data);
        return requestedIntervention.Done || requestedIntervention.PreviouslyShownThisSession;
    }

    private bool Check_IsInterventionNotDone(string data)
    {
        Intervention requestedIntervention = (Intervention)PTInterventionSystem.GetInterventionData().GetIntervention(data);
        return !requestedIntervention.Done && !requestedIntervention.PreviouslyShownThisSession;
    }

    private bool Check_LowItems(string data)
    {
        return false;
    }

    private bool Check_LowOre(string data)
    {
        return false;
    }

    private bool Check_LowXP(string data)
    {
        return false;
    }

    private bool Check_ReviveAvailable(string data)
    {
        return GameData.GetInstance().IsReviveAllowed();
    }

    private bool Check_InventoryNotFull(string data)
    {
        // The data must name a LimitStatus value exactly, since Enum.Parse here is case-sensitive
        // and throws on an unknown name.
        Inventory.LimitStatus limitStatus = (Inventory.LimitStatus)Enum.Parse(typeof(Inventory.LimitStatus), data);

        return GameData.GetInstance().GetInventory().UpdateAndCheckLimitStatus(limitStatus);
    }

    private bool Check_CraftedItemReady(string data)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        // The data is a pipeline index that must parse as an integer.
        int pipelineIndex = int.Parse(data);
        return craftingData.GetPipelineCompleted(pipelineIndex);
    }

    private bool Check_CraftedItemNotReady(string data)
    {
        return !Check_CraftedItemReady(data);
    }

    /// <summary>
    /// The data is ignored. The check passes when a pipeline is selected and its target subtype is
    /// anything other than None.
    /// </summary>
    private bool Check_IsCraftItemTypeSelected(string data)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = craftingData.GetCurrentlySelectedPipelineIndex();
        if (pipelineIndex == -1)
        {
            return false;
        }
        else
        {
            return (craftingData.GetTargetSubType(pipelineIndex) != ItemSubType.None);
        }
    }

    private bool Check_CraftPipelineInProgress(string data)
    {
        GameDataCrafting craftingData = GameData.GetInstance().GetCraftingData();
        int pipelineIndex = int.Parse(data);
        return craftingData.GetPipelineIsInProgress(pipelineIndex);
    }

    private bool Check_CraftPipelineNotInProgress(string data)
    {
        return !Check_CraftPipelineInProgress(data);
    }

    /// <summary>
    /// Besides returning the result, a found last-chance deal is handed to the deal screen. Because
    /// CheckConditionList runs every check, this happens even when other conditions in the set
    /// fail.
    /// </summary>
    private bool Check_DealExpired(string data)
    {
        // Query the IAP manager for the 'last chance' deal (in the grace period) and see if it is one that needs to be highlighted

        FB_IAPItem lastChanceDeal = IAPPackManager.GetLastChanceDeal();
        if (lastChanceDeal != null)
        {
            UIScreen_Deal.SetLastChanceDeal(lastChanceDeal, false);
            return true;
        }

        return false;
    }

    private bool Check_DealActive(string data)
    {

        // the data var contains the 'pack id'
        FB_IAPItem currentPackDeal = IAPPackManager.GetCurrentPackDeal();
        if (currentPackDeal != null)
        {
            // The match ignores case and only tests the start of the store identifier, so data
            // "abc" matches "ABC_1".
            if (currentPackDeal.StoreConnectID.ToLower().StartsWith(data.ToLower()))
            {
                return true;
            }
        }
        return false;
    }

    //Checks that the user has previously made a purchase
    private bool Check_ExistingCustomer(string data)
    {
        // The data is ignored. The check reports whether any purchase has been made.
        bool IAPHasBeenMade = PTIAPs.GetInstance().APurchaseHasBeenMade();
        return IAPHasBeenMade;
    }

    //Checks that the user has previously NOT made a purchase
    private bool Check_NotExistingCustomer(string data)
    {
        return !Check_ExistingCustomer(data);
    }

    private bool Check_EventIsMultiplayer(string data)
    {
        return UIScreen_EventDetails.IsInMultiplayerMode;
    }

    private bool Check_IAPUnlocked(string data)
    {
        // The data names the IAP item, and the item returned by the lookup is read without a null
        // test.
        return !PTIAPs.GetInstance().GetItem(data, false).IsLocked();
    }

    private bool Check_MultiplayerUnlocked(string data)
    {
        return GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Multiplayer);
    }

    private bool Check_MultiplayerBattlesEntered(string data)
    {
        // This check and the next two pass only when the stat equals the data exactly. So "1"
        // fires at the first battle and fails at any later count.
        int num = int.Parse(data);
        return num == (int)GameData.GetInstance().GetStatTracker().GetValue("MultiplayerBattlesEntered");
    }

    private bool Check_MultiplayerBattlesWon(string data)
    {
        int num = int.Parse(data);
        return num == (int)GameData.GetInstance().GetStatTracker().GetValue("MultiplayerBattlesWon");
    }

    private bool Check_MultiplayerBattlesLost(string data)
    {
        int num = int.Parse(data);
        return num == (int)GameData.GetInstance().GetStatTracker().GetValue("MultiplayerBattlesLost");
    }

    private bool Check_MultiplayerTutCompleted(string data)
    {
        return GameData.GetInstance().GetTutorials().PlayerHasCompletedMultiplayerTutorial;
    }

    private bool Check_ValorChestClaimed(string data)
    {
       return GameData.GetInstance().GetPlayerData().HasClaimedAValorChest;
    }

    private bool Check_ValorChestDataAvailable(string data)
    {
        return (GameData.GetInstance().GetMultiplayerData().IsValourCrateDataAvailable());
    }

    private bool Check_UpgradesUnlocked(string data)
    {
        return GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade);
    }

    private bool Check_PlatformNotFacebookGameroom(string data)
    {
        return (true);
    }

    private bool Check_PlatformNotTVOS(string data)
    {
        return (true);
    }


    /// <summary>
    /// With crafting upgrades still locked, the check fails without consulting the wargear advisor.
    /// The slot the advisor returns is not used here.
    /// </summary>
    private bool Check_UpgradeRequiredForMission(string data)
    {
        if (!GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.CraftingUpgrade))
            return false;

        WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
        ItemSlot upgradeRequiredSlot = ItemSlot.None;
        if (wargearAdvisor.WillAnUpgradeHelpUnblockThisMission(out upgradeRequiredSlot))
        {
            return true;
        }
        return false;
    }

    private bool Check_ForgeModeUpgrading(string data)
    {
        CraftingScreenMode curForgeMode = UIScreen_Crafting.GetInstance().GetMode();
        return curForgeMode == CraftingScreenMode.Upgrading;
    }

    private bool Check_ForgeModeForging(string data)
    {
        CraftingScreenMode curForgeMode = UIScreen_Crafting.GetInstance().GetMode();
        // Every mode other than Upgrading counts as forging, not only a dedicated forging mode.
        return  (curForgeMode != CraftingScreenMode.Upgrading);
    }

    private bool Check_ScrappingUnlocked(string data)
    {
        return GameData.GetInstance().IsFeatureUnlocked(GameData.FeatureAccess.Scrapping);
    }

    /// <summary>
    /// This check and the next one read the home screen's button state, not the unlock data.
    /// </summary>
    private bool Check_EventsAvailable(string data)
    {
        return UIScreen_Home.EventsButtonIsActive;
    }

    private bool Check_MultiplayerAvailable(string data)
    {
        return UIScreen_Home.MultiplayerButtonIsActive;
    }

    private bool Check_SupplyDropClaimed(string data)
    {
        GameData gameData = GameData.GetInstance();
        GameDataPlayer playerData = gameData.GetPlayerData();
        return playerData.IsPurchasedFirstPremiumCrate();
    }

    private bool Check_InterventionFlagActive(string flag)
    {
        return (WargearTutorialsChecker.IsTutorialFlagActive(flag));
    }

    private bool Check_InterventionFlagNotActive(string flag)
    {
        return (!Check_InterventionFlagActive(flag));
    }

    private bool Check_HoldLCtrl(string data)
    {
        return false;
    }

    // action checks
    private void DoAction_InterventionPopup(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        // The data is expected to be InterventionData, and the popup entry is the first whose
        // custom scene name equals ActionData. That entry is modified in place, so a button name
        // found for an upgrade slot persists on later showings.
        InterventionData intData = data as InterventionData;

        InterventionPopup customScene = intData.PopupList.Find(x => (x.CustomScene.Name == dataString));

        // For the upgrade lookup, the popup's button becomes the wargear slot button the advisor
        // says an upgrade would unblock. The name is left unchanged when no upgrade helps or the
        // slot is None.
        if (customScene.ButtonLookupType == InterventionPopup.ButtonLookupTypes.WargearSlotNeedsUpgrade)
        {
            WargearAdvisor wargearAdvisor = FrontEnd.GetInstance().GetWargearAdvisor();
            ItemSlot upgradeRequiredSlot = ItemSlot.None;
            if (wargearAdvisor.WillAnUpgradeHelpUnblockThisMission(out upgradeRequiredSlot))
            {
                if (upgradeRequiredSlot != ItemSlot.None)
                {
                    customScene.ButtonName = UIScreen_Wargear.GetInstance().GetSlotButton(upgradeRequiredSlot).name;
                }
            }
        }

        UIDialog_StoryPopup popup = (UIDialog_StoryPopup)PTUIDialogManager.GetListedDialog("UIDialog_StoryPopup");
        popup.SetUp(customScene);

        // The popup is always set up. It is closed straight away instead of queued when its layout
        // is "ButtonOnly", or when it targets a button on a repeat showing. In the second case no
        // repeated message is shown, only the button it points to.
        if (customScene.CustomScene.Layout == "ButtonOnly" || (customScene.ButtonName != string.Empty && alreadyTriggered))
        {
            popup.CloseAndClearIntervention();
        }
        else
        {
            // The background alpha is limited before queueing so this popup's solid background is
            // only partly opaque.
            PTUIDialogManager.SetBackgroundMaxAlpha(0.75f);
            PTUIDialogManager.QueueDialog(popup, PTUIDialogManager.BackgroundMode.Solid, customScene.Delay); 
        }
    }

    /// <summary>
    /// The data is the listed dialog's runtime name. It is queued with a blurred background and no
    /// delay.
    /// </summary>
    private void DoAction_Dialog(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        PTUIDialogBase dialog = PTUIDialogManager.GetListedDialog(dataString);
        PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
    }

    /// <summary>
    /// The dialog definitions are searched among the components on the screen that triggered the
    /// intervention. The first one whose name equals the data is queued, and nothing happens when
    /// none match.
    /// </summary>
    private void DoAction_DialogByDefinition(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        string screen = PTInterventionSystem.GetTriggeringScreen();
        PTUIScreen enteringScreen = PTUIScreenManager.GetInstance().FindScreenByName(screen);
        PTUIDialogDefinition[] allDialogDefs = enteringScreen.gameObject.GetComponents<PTUIDialogDefinition>();
        for(int i = 0; i < allDialogDefs.Length; ++i)
        {
            if (allDialogDefs[i].name == dataString)
            {
                PTUIDialogManager.QueueDialog(allDialogDefs[i], PTUIDialogManager.BackgroundMode.Blur, 0.0f);
                break;
            }
        }
    }

    private void DoAction_JumpToScreen(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        // The back screen is recorded as the triggering screen before navigating, so going back
        // from the target returns there. The intervention is cleared afterwards.
        PTUIScreenManager.GetInstance().SetBackScreen(dataString, PTInterventionSystem.GetTriggeringScreen());
        UIActions.GetInstance().GoToScreen(dataString);
        PTInterventionSystem.ClearIntervention(); 
        
        //if the dataString is "Deal", the player is REALLY going to the deal
        
        if (dataString == "Deal")
        {
            // Query the IAP manager for the 'last chance' deal (in the grace period) and see if it is one that needs to be highlighted
            FB_IAPItem lastChanceDeal = IAPPackManager.GetLastChanceDeal();
            PTAnalytics pTAnalytics = PTAnalytics.GetInstance();
            if (lastChanceDeal != null)
            {
                pTAnalytics.RecordEvent_InterventionDealExpired(lastChanceDeal.StoreConnectID); 
            }
            else
            {
                lastChanceDeal = IAPPackManager.GetCurrentPackDeal();
                pTAnalytics.RecordEvent_InterventionDealActivated(lastChanceDeal.StoreConnectID);
            }
            // now that the JUMP will go through, we record the event, with the deal contents
        }
    }

    /// <summary>
    /// Navigates back to the named screen instead of pushing a new one, then clears the
    /// intervention.
    /// </summary>
    private void DoAction_JumpBackToScreen(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        UIActions.GetInstance().GoBackToScreen(dataString);
        PTInterventionSystem.ClearIntervention(); 
    }

    private void DoAction_PlayMusic(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
    }

    /// <summary>
    /// Selects the mission named by the data without forcing it, then clears the intervention.
    /// </summary>
    private void DoAction_SetSelectedMission(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        UIScreen_CampaignMap.SelectMissionBeforeEnter(dataString, false);
        PTInterventionSystem.ClearIntervention();         
    }

    /// <summary>
    /// Same as the unforced version, except the extra arguments force the selection and suppress
    /// its audio.
    /// </summary>
    private void DoAction_SetSelectedMissionAndForce(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        UIScreen_CampaignMap.SelectMissionBeforeEnter(dataString, true, true /*suppress audio*/);
        PTInterventionSystem.ClearIntervention(); 
    }

    private void DoAction_GoToNextLockedChapterGate(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        int nextLockedChapterIndex = GameDataUnlocking.GetNextLockedChapter();
        // The chapter selected is the next locked index less one. That matches the offset
        // Check_ChapterSelected and Check_ChapterGateLocked use for that chapter.
        UIScreen_CampaignMap.SelectChapterBeforeEnter(nextLockedChapterIndex - 1, false);
        PTInterventionSystem.ClearIntervention(); 
    }

    /// <summary>
    /// Unlike the navigation actions, this shows the rating dialog without clearing the
    /// intervention.
    /// </summary>
    private void DoAction_GoToAppStoreRating(string dataString, PTUIIInterventionData data, bool alreadyTriggered)
    {
        // Pretty confident that going to a 3rd party store counts as an intervention
        PTRating.ShowRatingDialog();
    }

    /// <summary>
    /// Logs through the intervention system only when this instance's Log field is set.
    /// </summary>
    public void LogMessageIfVerbose(string message)
    {
        if (Log)
        {
            PTInterventionSystem.Log(message);
        }
    }
}
