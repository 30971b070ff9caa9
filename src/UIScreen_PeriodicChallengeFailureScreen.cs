/*
 * Failure screen for a periodic challenge. On top of the base screen, it shows why the run failed
 * and records analytics for the free-attempt video, tagged with the challenge's leaderboard ID.
 */
using UnityEngine;

public class UIScreen_PeriodicChallengeFailureScreen : UIScreen_PeriodicChallengeBaseScreen
{
    [SerializeField]
    DrateLinMeshPro m_failReasonLabel;

    private string m_activeMissionName = string.Empty;

    public override void Enter()
    {
        base.Enter();

        GameDataPeriodicChallengeBase activeChallenge = GameData.GetInstance().GetActivePeriodicChallenge();

        // Reset on each entry so a missing challenge leaves an empty name rather than the previous
        // one.
        m_activeMissionName = string.Empty;

        if (activeChallenge != null)
        {
            m_activeMissionName = activeChallenge.LeaderboardID;
        }

        // Falls back to the death message when the level manager gives no failure ID.
        string failMessage = Game.GetInstance().GetLevelManager().GetFailureMessageID();
        if (failMessage == null)
        {
            failMessage = "STR_FAILURE_DEATH";
        }

        m_failReasonLabel.text = GameText.Get(failMessage);
    }

    public void ContinueButtonPressed()
    {
        Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
        OnExitScreen();
    }

    public void OnExitScreen()
    {
        PTMusic.GetInstance().DisableLowPassFilter();
        PTAudio.GetInstance().DisableLowPassFilter();
    }

    protected override void WatchAdForFreeAttempt()
    {
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengeFailureScreen_FreeAttempt", m_activeMissionName);

        base.WatchAdForFreeAttempt();
    }
    
    protected override void FinishedWatchingAd(bool isAllowReward)
    {
        base.FinishedWatchingAd(isAllowReward);

        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeFailureScreen_FreeAttempt", isAllowReward, m_activeMissionName);
    }

    /// <summary>
    /// If the video closed without the tracker marking it finished, an unrewarded finish is
    /// recorded here, so a video closed early still gets a finished event.
    /// </summary>
    protected override void ClosedVideoAd()
    {
        base.ClosedVideoAd();

        if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
        {
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeFailureScreen_FreeAttempt", false, m_activeMissionName);
        }
    }
}
