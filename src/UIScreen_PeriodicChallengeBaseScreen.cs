/*
 * Shared base for periodic challenge end screens. Enter caches the active challenge, writes its
 * replay cost on the replay button and shows the rewarded video button only when the challenge
 * allows an ad attempt and a video is ready. A paid restart goes through SpendCurrency with
 * dontDeductCurrency set and restarts in PurchaseSuccessful. A video that grants its reward queues
 * a dialog whose continue button restarts for free and marks the ad attempt as used. The ad steps
 * are virtual so subclasses can wrap them.
 */
using UnityEngine;

public class UIScreen_PeriodicChallengeBaseScreen : UIScreen
{
    [SerializeField]
    private DrateLinMeshPro m_replayButtonText;

    [SerializeField]
    private UINavButton m_replayButton;

    [SerializeField]
    private UIAdButton m_videoAdButton;

    private GameDataPeriodicChallengeBase m_activePeriodicChallenge;

    public override void Enter()
    {
        base.Enter();

        m_activePeriodicChallenge = GameData.GetInstance().GetActivePeriodicChallenge();

        // Both buttons are optional in the layout; the null checks skip any that are absent.
        if (null != m_replayButtonText)
        {
            m_replayButtonText.text = string.Format(GameText.Get("STR_DAILY_PAY_TO_RESTART"), m_activePeriodicChallenge.GetReplayCost());
        }

        if (null != m_videoAdButton)
        {
            m_videoAdButton.SetText(GameText.Get("STR_RESTART"));

            if (GameData.GetInstance().GetActivePeriodicChallenge().IsAdvertAttemptAvailable() && PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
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
    
    public void RestartButtonPressed()
    {
        // PurchaseSuccessful is the callback run once the spend is confirmed.
        UIActions.GetInstance().SpendCurrency("STR_DAILY_CHALLENGE_PAYTOREPLAY_DESC", true, m_activePeriodicChallenge.GetReplayCost(), 0, 0, PurchaseSuccessful, new UIActions.SpendCurrencyOptions{dontDeductCurrency=true});
    }
    
    public void PurchaseSuccessful()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);

        if (Game.GetInstance().GetPlayer().IsInMeleeMode())
        {
            PTMusic.GetInstance().IncreaseVolume(1.0f, 1.0f);
        }
    }

    private void ReplayForFree()
    {
        Game.GetInstance().ExitUI(EExitUIType.Restart);
    }

    public void DisplayAdvertDialog()
    {
        WatchAdForFreeAttempt();
    }

    protected virtual void WatchAdForFreeAttempt()
    {
        PTAdvertisingRewardedVideo.DisplayVideoAdvert(FinishedWatchingAd, ClosedVideoAd);
    }

    /// <summary>
    /// With no reward granted nothing happens, so the challenge's ad attempt stays unused.
    /// </summary>
    protected virtual void FinishedWatchingAd(bool isAllowReward)
    {
        if (isAllowReward)
        {
            UIDialog_AdReward dialog = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
            PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
            dialog.SetMessage(GameText.Get("STR_WATCH_VIDEO_COMPLETION_EVENT"));
            dialog.SetOnContinuePressed(ReplayForFree);
            m_activePeriodicChallenge.SetWatchedAdvertForAttempt();
        }
    }

    protected virtual void ClosedVideoAd()
    {
        
    }
}
