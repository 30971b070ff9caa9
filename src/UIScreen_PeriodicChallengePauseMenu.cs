/*
 * Pause menu for periodic challenges, built on the standard pause menu. Enter adds a random tip,
 * the replay cost, a multiplayer-only object and the video button. The exit button opens the
 * abandon dialog instead of the loot nag, and OnExitConfirmed performs the exit. Paid restart,
 * free restart after a rewarded video, and exit each end in OnLeavePauseMenu to restore the game
 * music. The video steps record analytics tagged with the leaderboard ID.
 */
using UnityEngine;

public class UIScreen_PeriodicChallengePauseMenu : UIScreen_PauseMenu
{
    [SerializeField]
    private DrateLinMeshPro m_randomTip;

    [SerializeField]
    DrateLinMeshPro m_replayButtonText;

    [SerializeField]
    UINavButton m_replayButton;

    GameDataPeriodicChallengeBase m_activePeriodicChallenge;

    [SerializeField]
    private PTUIDialogDefinition m_abandonChallengeDialog;

    [SerializeField]
    private UIAdButton m_videoAdButton;

    [SerializeField]
    private GameObject m_multiplayerOnlyObj;

    private string m_activeMissionName = string.Empty;

    public override void Enter()
    {
        base.Enter();

        m_randomTip.text = GameData.GetInstance().GetRandomLoadingTip();
        m_replayButtonText.text = string.Format(GameText.Get("STR_DAILY_PAY_TO_RESTART"), GameData.GetInstance().GetActivePeriodicChallenge().GetReplayCost());

        m_activePeriodicChallenge = GameData.GetInstance().GetActivePeriodicChallenge();

        m_activeMissionName = string.Empty;

        if (m_activePeriodicChallenge != null)
        {
            m_activeMissionName = m_activePeriodicChallenge.LeaderboardID;

            m_multiplayerOnlyObj.SetActive(m_activePeriodicChallenge.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer);

            // The video attempt is offered only after at least one hard currency attempt, and only
            // when the challenge still allows an ad attempt and a video is ready.
            if (m_activePeriodicChallenge.HardCurrencyAttemptCount >= 1 && m_activePeriodicChallenge.IsAdvertAttemptAvailable() && PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
            {
                m_videoAdButton.gameObject.SetActive(true);
                m_videoAdButton.SetAdActive(true);
            }
            else
            {
                m_videoAdButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces the loot revive flow with a confirmation dialog; no structural integrity is charged
    /// on this path.
    /// </summary>
    public override void ExitButtonPressed()
    {
        UIActions.GetInstance().RequestDialog(m_abandonChallengeDialog);
    }
    public void OnExitConfirmed()
    {
        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
        {
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
        }

        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);

        OnLeavePauseMenu();
    }

    public void OnRestartButtonPressed()
    {
        // Same spend call as the challenge end screens: dontDeductCurrency is set, and
        // PurchaseSuccessful runs on confirmation.
        UIActions.GetInstance().SpendCurrency("STR_DAILY_CHALLENGE_PAYTOREPLAY_DESC", true, m_activePeriodicChallenge.GetReplayCost(), 0, 0, PurchaseSuccessful, new UIActions.SpendCurrencyOptions { dontDeductCurrency = true });
    }
    
    public void PurchaseSuccessful()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);
        OnLeavePauseMenu();
    }

    private void ReplayForFree()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);
        OnLeavePauseMenu();
    }

    public void DisplayAdvertDialog()
    {
        WatchAdForAttempt();
    }

    private void WatchAdForAttempt()
    {
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengePauseMenu_FreeAttempt", m_activeMissionName);

        PTAdvertisingRewardedVideo.DisplayVideoAdvert(FinishedWatchingAd, ClosedVideoAd);
    }

    /// <summary>
    /// A granted reward queues the reward dialog, whose continue button restarts for free, and uses
    /// up the ad attempt; the finished event is recorded either way.
    /// </summary>
    private void FinishedWatchingAd(bool isAllowReward)
    {
        if (isAllowReward)
        {
            UIDialog_AdReward dialog = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
            PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
            dialog.SetMessage(GameText.Get("STR_WATCH_VIDEO_COMPLETION_EVENT"));
            dialog.SetOnContinuePressed(ReplayForFree);
            m_activePeriodicChallenge.SetWatchedAdvertForAttempt();
        }

        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengePauseMenu_FreeAttempt", isAllowReward, m_activeMissionName);

    }
    /// <summary>
    /// Records an unrewarded finish only when the tracker has not already marked the video
    /// finished, so a video closed early is still logged.
    /// </summary>
    private void ClosedVideoAd()
    {
        if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengePauseMenu_FreeAttempt", false, m_activeMissionName);
        }
    }

}
