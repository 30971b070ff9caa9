/*
 * Decides which pop-ups, redirects and background reward steps happen on the front-end screen.
 * InitOrRefresh runs when the screen is entered or refreshed. It may send the player to another
 * screen, and otherwise starts the server reward fetch (or defers it until the back end is logged
 * in), runs collection and notification checks, and arms the auto-fulfil and emblem flags. Update_
 * runs every frame and acts on those flags. Most reward steps wait until the caller reports the
 * screen idle and no cloud-save conflict is pending or being resolved.
 */
using UnityEngine;
using System.Collections.Generic;

public class FrontEndPopupManager : MonoBehaviour
{
  /// <summary>
  /// Set by InitOrRefresh and cleared on the first Update_ call whether or not an advert was shown,
  /// so the interstitial is considered at most once per refresh.
  /// </summary>
  private bool m_needToShowInterstitial = true;
  /// <summary>
  /// This flag and the next are cleared only inside their award methods and are never re-armed by
  /// this class, so each award is tried for at most one instance lifetime.
  /// </summary>
  private bool m_needToAwardBastionLivery = true;
  private bool m_needToAwardAnniversaryEmblem = true;

  [SerializeField]
  private PTUIDialogDefinition m_newVersionAvailableDialogDef;

  /// <summary>
  /// Cached by InitOrRefresh while the emblem is still owed, so Update_ does not query the timed
  /// event every frame.
  /// </summary>
  private bool m_canAwardAnniversaryEmblem;

  /// <summary>
  /// InitOrRefresh never resets this, so automatic restore starts once per instance, while
  /// auto-fulfil is re-armed on each refresh that reaches the reward branch.
  /// </summary>
  private bool m_autoRestoreIsPending = true;
  private bool m_autoFulfillIsPending = true;
  /// <summary>
  /// True when the reward fetch could not be made at refresh because the back end was not logged
  /// in; Update_ retries once login has happened.
  /// </summary>
  private bool m_needToRequestPendingRewards = false;

  private float m_fTimeIdleOnThisScreen = 0f;

  private ServerRewardManager serverRewardManager;

  public void InitOrRefresh()
  {
    serverRewardManager = ServerRewardManager.GetInstance();

    m_fTimeIdleOnThisScreen = 0f;

    m_needToShowInterstitial = true;

    // Both redirect branches skip all reward and notification setup below, so the flags keep their
    // earlier values.
    if (FrontEnd.GetInstance().GetSupplyDrops().IsCollectingCrates())
    {
      UIActions.GetInstance().GoToScreen("SupplyDrops");
    }
    else
    {
      if (!string.IsNullOrEmpty(UIActions.GetInstance().GetDelayedGoToScreenID()))
      {
        // Read and cleared before navigating, so the same redirect is not taken again on the next
        // refresh.
        string delayedGoToScreenID = UIActions.GetInstance().GetDelayedGoToScreenID();
        UIActions.GetInstance().ClearDelayedGoToScreenID();
        UIActions.GetInstance().GoToScreen(delayedGoToScreenID);
      }
      else
      {
        if (BackEnd.GetInstance().IsGameSparksLoggedIn)
        {
          // Strictly, we could always have made this request when we return to the Home screen.
          // However, fetching all of the rewards (potentially 10s of) in one go would add a bit
          // of time to loading times, which would hurt Perceived Performance. This might not
          // matter very much if it were for one reward, but the ServerRewardManager does not
          // specialise in one type of reward.
          ServerRewardManager.GetInstance().RefreshServerRewards();
          m_needToRequestPendingRewards = false;
        }
        else
        {
          m_needToRequestPendingRewards = true;
        }

        GameDataSimpleCollectionsManager.AwardItemsForCompleteCollections();

        // If required, swap in the new DD resources
        DailyRewards.GetInstance().OnHitTriggerPoint();

        // If there is an outstanding GW challenge, notify the player
        GameData.GetInstance().DoPatrolSoftNotificationIfNeeded();

        m_autoFulfillIsPending = true;

        if (m_needToAwardAnniversaryEmblem)
        {
          m_canAwardAnniversaryEmblem = IsAnniversaryEventEnabled();
        }
      }
    }
  }

  private bool IsAnniversaryEventEnabled()
  {
    return DDNACampaignManager.GetInstance().IsServerTimedEventActive(DDNACampaignManager.TimedEventTypes.GWPhotoCompAR);
  }

  public void Update_(PTUIScreenState currentScreenState, bool idleOnCurrentScreen)
  {
    if (m_needToShowInterstitial)
    {
      if (PTAdvertisingInterstitial.IsInterstitialsInitialised())
      {
        if (GameData.GetInstance().TestJustPlayedStory() || GameData.GetInstance().TestJustPlayedMultiplayer())
        {
          if (DDNACampaignManager.GetInstance().GetServerVariableOrFallback<bool>(DDNACampaignManager.ServerVarTypes.showHomeInterstitial))
          {
            PTAdvertisingInterstitial.DisplayInterstitialAdvert();
          }
        }
      }
    }
    // Cleared unconditionally, including when interstitials are not yet initialised, in which case
    // no advert is shown for this visit.
    m_needToShowInterstitial = false;

    // The idle timer restarts whenever the screen is not fully active or any dialog is open, which
    // delays the new-version dialog below.
    if (currentScreenState != PTUIScreenState.Active || PTUIDialogManager.GetActiveDialog() != null)
    {
      m_fTimeIdleOnThisScreen = 0f;
    }

    if (currentScreenState == PTUIScreenState.Active)
    {
      if (!Global.IsScreenFadedOut())
      {
        // If we tried to connect the cloud save in the Boot screen, it might not succeed (e.g. no internet connection).
        // Retry every time we show the Home screen
        if (PTCloudSaveManager.NeedsResolve())
        {
          PTCloudSaveManager.CheckConflicts();
        }
      }
    }

    // Reward granting waits until any cloud-save conflict is resolved, so rewards are not applied
    // to data that may be replaced.
    if (!PTCloudSaveManager.NeedsResolveOrResolveInProgress())
    {
      if (idleOnCurrentScreen == true)
      {
        if (m_needToRequestPendingRewards == true)
        {
          if (BackEnd.GetInstance().IsGameSparksLoggedIn)
          {
            serverRewardManager.RefreshServerRewards();
            m_needToRequestPendingRewards = false;
          }
        }

        // Starts at most one pending award per frame, and only while no award or removal is
        // running, so rewards are handed out one at a time.
        if (serverRewardManager.GetPendingRewardDataCount() > 0 &&
            !serverRewardManager.BusyAwardingRewards &&
            !serverRewardManager.BusyRemovingRewards)
        {
          serverRewardManager.StartRewardingProcessNextPendingAward();
        }
      }
    }


    if (!PTCloudSaveManager.NeedsResolveOrResolveInProgress())
    {
      // Gold is granted only when no dialog is active or queued.
      if (idleOnCurrentScreen == true && !PTUIDialogManager.IsDialogActiveOrQueued())
      {
        if (OfferwallProvider.GetInstance().AnyPendingAwards)
        {
          OfferwallProvider.GetInstance().RewardPendingGold();
        }
      }
    }

    // This must come after everything that might offer a dialog in the above code
    // Request restore perhaps more than once if user closes and relaunches game
    if (m_autoRestoreIsPending)
    {
      if (!PTCloudSaveManager.NeedsResolveOrResolveInProgress())
      {
        if (idleOnCurrentScreen == true)
        {
          UIPurchaseHelper.GetInstance().StartAutomaticRestorePurchases();

          m_autoRestoreIsPending = false;
        }
      }
    }

    if (idleOnCurrentScreen == true)
    {
      if (m_autoFulfillIsPending)
      {
        // Called at most once per refresh that armed the flag.
        PTIAPs.GetInstance().GrantUnfulfilledProducts();
        m_autoFulfillIsPending = false;
      }
    }

    if (idleOnCurrentScreen == true)
    {
      // The timer is increased after this check, so at 60 frames per second (about 0.0167 s each)
      // roughly 31 idle frames pass before the dialog is requested.
      if (m_fTimeIdleOnThisScreen > 0.5f)
      {
        if (GameData.GetInstance().NewVersionNotificationRequired())
        {
          // Marked done before requesting the dialog, so it is shown only once.
          GameData.GetInstance().NewVersionNotificationDone();
          UIActions.GetInstance().RequestDialog(m_newVersionAvailableDialogDef);
        }
      }

      m_fTimeIdleOnThisScreen += Time.deltaTime;
    }

    if (PTUIDialogManager.GetActiveDialog() == null)
    {
      // Leaving for the salvage screen depends only on there being no active dialog and at least
      // one crate, not on idle state or screen state.
      if (GameData.GetInstance().GetInventory().GetNumCrates() > 0)
      {
        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("Home", null, null);
      }
    }

    if (m_needToAwardBastionLivery)
    {
      if (idleOnCurrentScreen == true)
      {
        if (serverRewardManager.BusyAwardingRewards == false && serverRewardManager.BusyRemovingRewards == false)
        {
          AwardBastionLiveryIfNecessary();
        }
      }
    }

    if (m_needToAwardAnniversaryEmblem && m_canAwardAnniversaryEmblem)
    {
      if (idleOnCurrentScreen == true)
      {
        if (serverRewardManager.BusyAwardingRewards == false &&
            serverRewardManager.BusyRemovingRewards == false &&
            GSManager.ActivationStatus == GameSparksActivationStatus.Active)
        {
          AwardAnniversaryEmblemIfNecessary();
        }
      }
    }
  }

  private void AwardBastionLiveryIfNecessary()
  {
    GameData gameData = GameData.GetInstance();
    bool bastionLiveryIsUnlocked = gameData.GetUnlockDefs().IsDefUnlocked("premiumlivery_45");

    // If the livery is not yet unlocked and multiplayer is still locked, the flag stays set and
    // this check repeats on later idle frames.
    if (!bastionLiveryIsUnlocked)
    {
      if (gameData.IsFeatureUnlocked(GameData.FeatureAccess.Multiplayer))
      {
        List<RewardInstance> rewardInstancesAwarded = new List<RewardInstance>();
        // A one-item reward list is passed to the shared generic rewards dialog, which is queued
        // with a blurred background rather than shown at once.
        rewardInstancesAwarded.Add(gameData.GetRewardSystem().CreateRewardInstance("GS_PremiumLivery45", string.Empty, 0));

        UIDialog_GenericRewardsPending dialog = (UIDialog_GenericRewardsPending)PTUIDialogManager.GetListedDialog("UIDialog_GenericRewardsPending");
        dialog.SetUp(rewardInstancesAwarded, "STR_UNLOCK_V50_BASTION_COMPETITION", null);
        PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur);

        m_needToAwardBastionLivery = false;
      }
    }
    else
    {
      m_needToAwardBastionLivery = false;
    }
  }

  private void AwardAnniversaryEmblemIfNecessary()
  {
    GameData gameData = GameData.GetInstance();
    bool unlocked = gameData.GetUnlockDefs().IsDefUnlocked("emblem_58");

    if (!unlocked)
    {
      List<RewardInstance> rewardInstancesAwarded = new List<RewardInstance>();
      rewardInstancesAwarded.Add(gameData.GetRewardSystem().CreateRewardInstance("GS_Emblem58", string.Empty, 0));

      UIDialog_GenericRewardsPending dialog = (UIDialog_GenericRewardsPending)PTUIDialogManager.GetListedDialog("UIDialog_GenericRewardsPending");
      dialog.SetUp(rewardInstancesAwarded, "STR_UNLOCK_EMBLEM_58_REWARD", null);
      PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur);
    }

    // Cleared whether or not the emblem was granted, so this check runs at most once.
    m_needToAwardAnniversaryEmblem = false;
  }

}
