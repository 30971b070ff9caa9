/*
 * Runs the pre-mission loading screen, with blessing (consumable) panels and an optional
 * rewarded-ad offer. Enter picks the loading content, turns consumables on or off and builds the
 * pool of blessings an ad may award. Consumables are on only when the feature is unlocked and no
 * periodic challenge is active. Process plays panel effects while no dialog is up and unmutes
 * sound once. When Continue is pressed, Process consumes blessings and, if any consume animation
 * starts, waits a short timer before ContinueButtonPressed resumes the game. The ad flow runs
 * DisplayAdvertDialog, then WatchAdForFreeBlessing, then FinishedWatchingAd or ClosedVideoAd.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class UIScreen_PreMission : UIScreen
{
  /// <summary>
  /// Assigned in the constructor, so it points at the most recently constructed instance.
  /// </summary>
  public static UIScreen_PreMission s_instance = null;

  public GameObject m_ConsumablesRoot;
  public TextMeshProUGUI m_InfoLabel;
  public UIConsumablePanel[] m_ConsumablePanels;
  public LoadingScreenContent m_LoadingScreenContent;
  public DrateLinCycler m_InfoTextCycler;
  public GameObject m_buttonBlocker;

  protected bool m_needToUnmuteSounds;
  protected LoadingScreenContent m_ActiveLoadingScreenContent;

  /// <summary>
  /// Blessing types an ad can still award; each award removes its type, so one visit never grants
  /// the same type twice from ads.
  /// </summary>
  private List<EConsumable> m_adRandomBlessings = new List<EConsumable>();
  /// <summary>
  /// Ad rewards granted since Enter last reset it; compared against RandomBlessingsPerMission.
  /// </summary>
  private int m_adBlessingsReceived;

  /// <summary>
  /// Zero means idle; a positive value counts down after consume animations start, and
  /// ContinueButtonPressed fires when it reaches zero or below. The effects branch in Process only
  /// runs while it is zero.
  /// </summary>
  private float m_consumeBlessingsTimer;

  private const float k_consumeBlessingsTimerDuration = 0.8f;

  private const string k_blessingUpAudioID = "InGameUI_Blessing_Up";
  private const string k_blessingConsumedAudioID = "InGameUI_Blessing_Consumed";

  public UIScreen_PreMission()
  {
    s_instance = this;
  }

  public static UIScreen_PreMission GetInstance()
  {
    return s_instance;
  }

  public override void Enter()
  {
    PrepareLoadingScreenContent();

    // Cleared in Process once sound effects can be unmuted.
    m_needToUnmuteSounds = true;

    GameData gameData = GameData.GetInstance();
    GameDataConsumables consumablesData = gameData.GetConsumables();
    GameDataPlayer playerData = gameData.GetPlayerData();
    bool showConsumables = gameData.IsFeatureUnlocked(GameData.FeatureAccess.Consumables);

    // An active periodic challenge hides consumables even when the feature is unlocked.
    if(gameData.IsPeriodicChallengeActive())
    {
      showConsumables = false;
    }

    if (showConsumables)
    {
      consumablesData.ToggleOnAllConsumables();
    }
    else
    {
      consumablesData.ToggleOffAllConsumables();
    }

    foreach (UIConsumablePanel panel in m_ConsumablePanels)
    {
      panel.SetPreviouslyActive(false);
      panel.Refresh();
      panel.SetInteractible(true);
    }

    m_consumeBlessingsTimer = 0.0f;
    m_buttonBlocker.SetActive(false);

    // The ad button is only offered when consumables are shown.
    bool showAdButton = showConsumables;
    {
      m_adRandomBlessings.Clear();

      if (showAdButton)
      {
        // Each type below NUM_CONSUMABLES is considered. A type is left out if the player already
        // holds any of it, if it is Random_Blessing, or if it is BoostXP while the player is at
        // the level cap.
        for (int blessingIndex = 0; blessingIndex < (int) EConsumable.NUM_CONSUMABLES; ++blessingIndex)
        {
          EConsumable blessingType = (EConsumable) blessingIndex;
          bool valid = true;

          // Hide the blessing slot if player already has the blessing equipped
          if (consumablesData.Get(blessingType).GetCount() > 0)
          {
            valid = false;
          }

          // The random blessing is never offered
          if (blessingType == EConsumable.Random_Blessing)
          {
            valid = false;
          }

          // Hide the XP bonus if the player is at max level
          if(blessingType == EConsumable.BoostXP && playerData.GetCurrentLevel() >= GameDataLevelling.GetPlayerLevelCap())
          {
            valid = false;
          }

          if (valid)
          {
            m_adRandomBlessings.Add(blessingType);
          }
        }

        // Reset only when the ad offer is considered; otherwise the previous count is left as it
        // was.
        m_adBlessingsReceived = 0;

        // An empty pool also hides the button, because FinishedWatchingAd picks an element from it
        // by index.
        if (!PTAdvertisingRewardedVideo.IsVideoAdvertAvailable() || m_adRandomBlessings.Count == 0)
        {
          showAdButton = false;
        }
      }
    }
      
    m_ConsumablesRoot.SetActive(showConsumables);

    // Update the info cycler
    m_InfoTextCycler.ClearStrings();

    GameDataConsumables snapData = GameData.GetInstance().GetConsumables();
    // Adds one "name: description" line per panel type that has data, skipping Random_Blessing.
    foreach (UIConsumablePanel panel in m_ConsumablePanels)
    {
      GameDataConsumable consumableData = snapData.Get(panel.m_consumableType);

      if (consumableData != null && panel.m_consumableType != EConsumable.Random_Blessing)
      {
        m_InfoTextCycler.AddString(string.Format("{0}: {1}", GameText.Get(consumableData.GetNameStringId()),
          GameText.Get(consumableData.GetDescStringId())));
      }
    }

    m_ActiveLoadingScreenContent.ShowVideoAdButton(showAdButton);
    // The callback is set again on every Enter.
    m_ActiveLoadingScreenContent.SetVideoAdButtonCallback(DisplayAdvertDialog);
  }

  private void PrepareLoadingScreenContent()
  {
    // Set up the loading screen content
    LoadingScreen loadingScreen = LoadingScreen.GetInstance();

    // Disable the existing version of the loading screen content
    m_LoadingScreenContent.gameObject.SetActive(false);

    // When a global loading screen exists, its content is used and this screen's own copy stays
    // hidden. Otherwise the own copy is set up for the level. In both cases the active content is
    // switched to the main UI layer before it is shown.
    if (loadingScreen != null)
    {
      // Use the loading screen version instead
      m_ActiveLoadingScreenContent = loadingScreen.GetContent();
      m_ActiveLoadingScreenContent.SwitchToMainUILayer();

      // Switch loading screen to main UI layer
      loadingScreen.SwitchToMainUILayer();
    }
    else
    {
      // Show the premission version instead
      m_ActiveLoadingScreenContent = m_LoadingScreenContent;
      m_ActiveLoadingScreenContent.SetUpForLevel();
      m_ActiveLoadingScreenContent.SwitchToMainUILayer();
    }

    m_ActiveLoadingScreenContent.gameObject.SetActive(true);
  }

  public override void Process(float fTimeStep)
  {
    // Effects run only while the screen is active, the own content isn't animating, no consume
    // countdown is running, and no dialog is active or queued.
    if (m_eScreenState == PTUIScreenState.Active && !m_LoadingScreenContent.IsAnimActive() && m_consumeBlessingsTimer == 0.0f 
      && !PTUIDialogManager.IsDialogActive() && !PTUIDialogManager.IsDialogQueued())
    {
      bool enabledBlessing = false;

      foreach (UIConsumablePanel panel in m_ConsumablePanels)
      {
        panel.RefreshIfNeeded();
        // "|=" rather than "||" makes sure every panel's trigger runs, and one sound plays however
        // many panels activate.
        enabledBlessing |= panel.TriggerActivateFXIfNeeded();
      }

      if (enabledBlessing)
      {
        PTAudio.GetInstance().Play2D(k_blessingUpAudioID, 1.0f);
      }
    }

    // While the SFX volume is zero, the unmute stays pending and is checked again each frame.
    if (GetState() == PTUIScreenState.Active && m_needToUnmuteSounds && GameData.GetInstance().GetSettings().SfxVolume != 0.0f)
    {
      m_needToUnmuteSounds = false;
      PTAudio.MuteSoundEffects(false);
    }

    base.Process(fTimeStep);

    if (m_consumeBlessingsTimer > 0.0f)
    {
      // Example: 0.8 seconds at about 0.016 seconds per frame lasts roughly 50 frames, then
      // continues exactly once, since the timer goes non-positive.
      m_consumeBlessingsTimer -= RealTime.deltaTime;

      if (m_consumeBlessingsTimer <= 0.0f)
      {
        ContinueButtonPressed();
      }
    }
    else if (GetState() == PTUIScreenState.Active && m_ActiveLoadingScreenContent.WasContinueButtonPressed()  && !PTAdvertisingRewardedVideo.IsVideoPlaying())
    {
      // This is reached only when no countdown is running and no video ad is playing.
      // OnMissionStart runs before the panels decide whether to play consume animations.
      bool consumedBlessings = false;

      GameData.GetInstance().GetConsumables().OnMissionStart();

      foreach (UIConsumablePanel panel in m_ConsumablePanels)
      {
        panel.SetInteractible(false);
        // "|=" makes sure each panel is made non-interactive and checked for a consume animation.
        consumedBlessings |= panel.TriggerConsumeBlessingAnimIfNeeded();
      }

      if (!consumedBlessings)
      {
        ContinueButtonPressed();
      }
      else
      {
        // Continuing is deferred until the animations have had time to play. The blocker stops
        // further input meanwhile.
        m_consumeBlessingsTimer = k_consumeBlessingsTimerDuration;
        m_buttonBlocker.SetActive(true);

        PTAudio.GetInstance().Play2D(k_blessingConsumedAudioID, 1.0f);
      }
    }
  }

  public void ContinueButtonPressed()
  {
    m_ActiveLoadingScreenContent.Continue();
    Game.GetInstance().ExitUI(EExitUIType.Resume);

    // A blessing-used event is recorded on every continue, whether or not any blessing was
    // equipped.
    Analytics.GetCastedInstance().RecordEvent_BlessingUsed();
  }

  public void PurchaseSuccessful()
  {
    //If we've purchased a consumabled from the Blessings menu, just refresh the consumables
    foreach (UIConsumablePanel panel in m_ConsumablePanels)
    {
      panel.Refresh();
    }

    // Once every non-random type is owned, the ad offer is withdrawn.
    if(HasAllConsumables())
    {
      m_ActiveLoadingScreenContent.ShowVideoAdButton(false);
    }
  }

  public void GoToShop(EConsumable type)
  {
    UIDialog_InsufficientConsumables insufficientConsumableDialog = (UIDialog_InsufficientConsumables)PTUIDialogManager.GetListedDialog("UIDialog_InsufficientConsumables");
    PTUIDialogManager.QueueDialog(insufficientConsumableDialog, PTUIDialogManager.BackgroundMode.Blur);
    // PurchaseSuccessful is passed as the dialog's callback, so the panels refresh after a
    // purchase.
    insufficientConsumableDialog.PopulatePanels(type, PurchaseSuccessful, null);
    
  }

  public void DisplayAdvertDialog()
  {
    WatchAdForFreeBlessing();
  }
  
  private void WatchAdForFreeBlessing()
  {
    // Outside the PreMission and PreMissionTutorial game states, no ad is shown and no event is
    // recorded.
    if (Game.GetInstance().GetState() == Game.EState.PreMission || Game.GetInstance().GetState() == Game.EState.PreMissionTutorial)
    {
      Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("PreMission_FreeBlessing", Analytics.GetCurrentMissionName());
      
      PTAdvertisingRewardedVideo.DisplayVideoAdvert(FinishedWatchingAd, ClosedVideoAd);
    }
  }
  
  private void FinishedWatchingAd(bool isAllowReward)
  {
    if(isAllowReward)
    {
      // Random.Range with int arguments excludes the maximum, so a pool of 3 picks index 0, 1 or
      // 2.
      EConsumable earnedBlessing = m_adRandomBlessings[Random.Range(0, m_adRandomBlessings.Count)];
      GameDataConsumables consumablesData = GameData.GetInstance().GetConsumables();

      // The display name is read before the consumable is added.
      string consumableName = GameText.Get(GameData.GetInstance().GetConsumables().Get(earnedBlessing).GetNameStringId());

      consumablesData.AddConsumables(earnedBlessing, 1);
      // Removing the awarded type stops repeats; an emptied pool hides the button below.
      m_adRandomBlessings.Remove(earnedBlessing);
      m_adBlessingsReceived++;

      foreach (UIConsumablePanel panel in m_ConsumablePanels)
      {
        panel.Refresh();
      }

      if (m_adRandomBlessings.Count == 0)
      {
        m_ActiveLoadingScreenContent.ShowVideoAdButton(false);
      }

      UIDialog_AdReward infoDialog = (UIDialog_AdReward) PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
      PTUIDialogManager.QueueDialog(infoDialog, PTUIDialogManager.BackgroundMode.Blur);

      if (consumableName != null)
      {
        infoDialog.SetMessage(string.Format(GameText.Get("STR_WATCH_VIDEO_COMPLETION_BLESSING"), consumableName));
      }

      // A separate per-mission cap: with a cap of 2, the second reward hides the button even if
      // the pool isn't empty.
      if (m_adBlessingsReceived >= AdvertisingData.Get().RandomBlessingsPerMission)
      {
        m_ActiveLoadingScreenContent.ShowVideoAdButton(false);
      }

      //Record whatever was earned
      PTDeltaDNAProducts freeBlessingTransactionProds = new PTDeltaDNAProducts();
      freeBlessingTransactionProds.AddItem(AnalyticsHelper.CreateConsumableItem(earnedBlessing, 1));
      // Records the reward as a zero-cost, hard-currency transaction of one consumable.
      PTDeltaDNATransaction freeBlessingTransaction = AnalyticsHelper.CreatePurchaseTransaction("Supersonic Ad", "supersonic_free_revive",
                                                                                                ECurrencyType.Hard, 0, freeBlessingTransactionProds);
      Analytics.GetCastedInstance().RecordEvent_Transaction(freeBlessingTransaction);
    }
    // The finished event is recorded whether or not the reward was allowed.
    Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("PreMission_FreeBlessing", isAllowReward, Analytics.GetCurrentMissionName());
  }

  private void ClosedVideoAd()
  {
    if(!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())//If the player has closed without finishing.
    {
      Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("PreMission_FreeBlessing", false, Analytics.GetCurrentMissionName());
    }
  }

  /// <summary>
  /// True only when every type except Random_Blessing has a count above zero; returns false at the
  /// first missing type.
  /// </summary>
  private bool HasAllConsumables()
  {
    GameData gameData = GameData.GetInstance();
    GameDataConsumables consumablesData = gameData.GetConsumables();

    for (int ii = 0; ii < (int) EConsumable.NUM_CONSUMABLES; ++ii)
    {
      EConsumable blessingType = (EConsumable) ii;

      if (blessingType == EConsumable.Random_Blessing)
      {
        continue;
      }

      if (consumablesData.Get(blessingType).GetCount() <= 0)
      {
        return false;
      }
    }
    return true;
  }
}
