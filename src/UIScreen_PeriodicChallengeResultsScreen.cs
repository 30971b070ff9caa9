/*
 * Shows the results of a periodic challenge run. Enter caches the score results, fills the score
 * breakdown, shows a "processing" rank and sets up the leaderboard panel without requesting data.
 * Process then checks the active challenge every frame. The first time its score is posted, it
 * refreshes the leaderboard with a data request and shows the rank tier. The ad callbacks wrap the
 * base screen's handlers with analytics events tagged with the leaderboard ID captured on entry.
 * Continuing exits to the front end, starts music and turns off the low-pass filters.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class UIScreen_PeriodicChallengeResultsScreen : UIScreen_PeriodicChallengeBaseScreen
{
  private const string c_SuccessMusicID = "CM_Triumph";
  private const float c_TimeToFadeOutGameMusic = 1.0f;
  private const int c_invalidRank = -1;
  [SerializeField] private DrateLinMeshPro m_score_baseScore = null;
  [SerializeField] private DrateLinMeshPro m_score_timeBonusLabel = null;
  [SerializeField] private DrateLinMeshPro m_score_timeBonusValue = null;
  [SerializeField] private DrateLinMeshPro m_score_timeValue = null;
  [SerializeField] private DrateLinMeshPro m_score_healthBonusLabel = null;
  [SerializeField] private DrateLinMeshPro m_score_healthBonusValue = null;
  [SerializeField] private DrateLinMeshPro m_score_healthValue = null;
  [SerializeField] private DrateLinMeshPro m_score_totalScore = null;
  [SerializeField] private LeaderboardPanel m_leaderboard = null;
  [SerializeField] private Image m_rankImg = null;
  [SerializeField] private DrateLinMeshPro m_rank = null;
  [SerializeField] private DrateLinMeshPro m_rankTopN = null;
  /// <summary>
  /// Cleared in Enter and set after the first refresh that follows ScorePosted, so the leaderboard
  /// request and rank lookup run once per visit instead of every frame.
  /// </summary>
  private bool m_refreshedWhenScorePosted = false;
  /// <summary>
  /// The active challenge's LeaderboardID, or empty when no challenge is active; used only as the
  /// mission label in the ad analytics events.
  /// </summary>
  private string m_activeMissionName = string.Empty;
  private ScoreDataResults m_results = null;
  
  public override void Enter ()
  {
    base.Enter();
    // Cached once per entry; used both for the score texts and for the review-dialog check below.
    m_results = ScoreData.GetInstance().GetResults();
    
    //Get the active challenge to get the leaderboard ID
    GameDataPeriodicChallengeBase activeChallenge = GameData.GetInstance().GetActivePeriodicChallenge();
    m_activeMissionName = string.Empty;
    if (activeChallenge != null)
    {
      m_activeMissionName = activeChallenge.LeaderboardID;
    }
    
    // Passing false gives the panel its leaderboard IDs but skips the data request and resets it;
    // the real request waits until Process sees the score posted.
    RefreshLeaderboard(false);

    SetScoresValues(m_results);
    // The rank shows the processing text until the server reports a tier.
    SetRank(c_invalidRank);

    m_refreshedWhenScorePosted = false;
    
    PTMusic.GetInstance().StopCurrentMusic(0.1f);
    PTAudio.GetInstance().Play("MissionSuccess", transform.position, false);

    // Ask player to rate game if they achieved a new high score
    if (m_results.m_showReviewGameDialog)
    {
      PTRating.ShowRatingDialog(2f);
    }
  }

  public override void Process( float fTimeStep )
  {
    if (m_eScreenState == PTUIScreenState.Active)
    {
      UICurrencyBar.GetInstance().LockDisplay(false, false, false);
    }
    
    // The flag makes this branch run at most once per Enter, on the first frame where the active
    // challenge reports ScorePosted.
    if(GameData.GetInstance().GetActivePeriodicChallenge() != null && !m_refreshedWhenScorePosted && GameData.GetInstance().GetActivePeriodicChallenge().ScorePosted)
    {
      RefreshLeaderboard();
      int rankTier = GameData.GetInstance().GetActivePeriodicChallenge().GetLBRankTier();
      // An out-of-range tier from GetLBRankTier falls back to the processing display inside
      // SetRank.
      SetRank(rankTier);
      m_refreshedWhenScorePosted = true;
    }
  }
  public void ContinueButtonPressed()
  {
    Game.GetInstance().ExitUI(EExitUIType.ExitToFE);
    
    PTMusic.GetInstance().PlayMusic("CM_Briefing", true, 0.00001f,1f, 0f, true, 1.0f);
    
    // Clears the low-pass filter on both music and sound effects after the exit and music calls.
    OnExitScreen();
  }
  public void OnExitScreen()
  {
    PTMusic.GetInstance().DisableLowPassFilter();
    PTAudio.GetInstance().DisableLowPassFilter();
  }

  private void RefreshLeaderboard(bool requestDataNow = true)
  {
    if(m_leaderboard != null)
    {
      string leaderboardNName = GameData.GetInstance().GetActivePeriodicChallenge().LeaderboardID;

      //split the leaderboard name
      //bit of a hack - We need to split the leadeboard id in to the leaderboard ref, leaderboard name and the challenge ID
      //Since the leaderboard ID doesn't contain the entire leaderboard ref as a single string, this splits in to the 'game/version-acv' bit, then 'leaderboardname'
      //It then also removes anything *before* and including the final '.' to get the challenge ID
      int firstSplitIndex = leaderboardNName.IndexOf(".");
      // Trace for "g.lb.42": firstSplitIndex is 1 and secondSplitIndex is 4, giving "g", "lb" and
      // "42". The challenge ID is everything after the second dot, so "g.lb.x.42" yields "x.42".
      // The ID needs at least two dots, otherwise an index is -1 and Substring throws.
      int secondSplitIndex = leaderboardNName.IndexOf(".", firstSplitIndex+1);
      
      string leaderboardRef1 = leaderboardNName.Substring(0, firstSplitIndex);
      string leaderboardRef2 = leaderboardNName.Substring(firstSplitIndex+1, secondSplitIndex -(firstSplitIndex+1));
      string challengeID = leaderboardNName.Substring(secondSplitIndex+1);
      
      m_leaderboard.GetComponent<LeaderboardPanel>().Refresh(leaderboardRef1, leaderboardRef2, challengeID, LeaderboardView.Default, requestDataNow);
      // Reset follows Refresh only on the priming call from Enter, where no data was requested.
      if(!requestDataNow)
      {
        m_leaderboard.Reset();
      }
    }
  }
  
  private void SetScoresValues(ScoreDataResults results)
  {
    // "n0" formats with the current culture's group separators and no decimals, e.g. 12345 becomes
    // "12,345" in en-US.
    m_score_baseScore.text = results.m_baseScore.ToString("n0");
    m_score_timeBonusLabel.text = GameText.Get("STR_TIME_BONUS");
    // The ...BonusValue fields get the formatted time difference and the health percentage, while
    // m_score_timeValue and m_score_healthValue get the bonus points.
    m_score_timeBonusValue.text = ScoreData.FormatTimeString(results.m_timeDiffInSeconds);
    m_score_timeValue.text = results.m_timeBonus.ToString("n0");
    m_score_healthBonusLabel.text =  GameText.Get("STR_HEALTH_BONUS");
    // The percentage is inserted as argument {0} of the localized format string.
    m_score_healthBonusValue.text = string.Format(GameText.Get("STR_VALUE_PERCENTAGE_1DP"), results.m_healthBonusPercentage);
    m_score_healthValue.text = results.m_healthBonus.ToString("n0");
    m_score_totalScore.text = results.m_totalScore.ToString("n0");
  }

  //1-Gold 2-Sliver 3-Bronze 4-Tin and otherwise N/A 
  private void SetRank(int rankTier)
  {
    //No rank yet (e.g. still waiting on server, without a timeout)
    if(rankTier == c_invalidRank)
    {
      m_rank.text = GameText.Get("STR_DAILY_RANK_PROCESSING");
      m_rankImg.sprite = UIIcons.GetInstance().GetChallengeRankIcon((int)EUIChallengeRank.Untier);
    }
    else if(rankTier < 1 || rankTier > UIIcons.GetInstance().m_ChallengeRanks.Count)//Invalid or no rank
    {
      // Tiers outside 1..m_ChallengeRanks.Count recurse once with c_invalidRank, which shows the
      // processing text and untiered icon. This cannot loop, because -1 hits the first branch.
      SetRank(c_invalidRank);
    }
    else
    {
      PeriodicChallengeRewards rewards = GameData.GetInstance().GetActivePeriodicChallenge().GetChallengeData().m_ChallengeRewards;
      // Tiers are 1-based, but reward and icon indices are 0-based, so tier 1 (Gold) uses index 0.
      // GetRankString takes the 1-based tier.
      m_rankTopN.text = rewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopXPlayers, rankTier - 1);
      m_rank.text = GameDataPeriodicChallengeBase.GetRankString(GameDataPeriodicChallengeBase.RankStringType.Short, PeriodicChallengeContext.Singleplayer, rankTier);
      m_rankImg.sprite = UIIcons.GetInstance().GetChallengeRankIcon(rankTier - 1);
      // The image is enabled only in this branch.
      m_rankImg.enabled = true;
    }
  }  

  protected override void WatchAdForFreeAttempt()
  {
    // The started event is recorded before the base handler runs; the finished event in
    // FinishedWatchingAd is recorded after it.
    Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengeResultsScreen_FreeAttempt", m_activeMissionName);
    base.WatchAdForFreeAttempt();
  }

  protected override void FinishedWatchingAd(bool isAllowReward)
  {
    base.FinishedWatchingAd(isAllowReward);
    Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeResultsScreen_FreeAttempt", isAllowReward, m_activeMissionName);
  }

  protected override void ClosedVideoAd()
  {
    base.ClosedVideoAd();
    // If the ad is closed before it finishes, a finished event with no reward is recorded, so each
    // started ad gets a matching finished event.
    if(!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
    {
      Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("DailyChallengeResultsScreen_FreeAttempt", false, m_activeMissionName);
    }
  }
}
