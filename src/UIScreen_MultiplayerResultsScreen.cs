/*
 * Results screen shown after a multiplayer match. Enter puts it in a loading state, plays a
 * success or failure sound and sets up the leaderboard without fetching data. Process then polls
 * the multiplayer data each frame until the rank point change is available. At that point it
 * either fills in rank points, valour medals, rank tier and the leaderboard, adding the medals to
 * the player's currency, or shows an error text, and does so once per Enter. Continue returns to
 * the front end, and the ad overrides record analytics around the base class's free attempt flow.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UIScreen_MultiplayerResultsScreen : UIScreen_PeriodicChallengeBaseScreen
{
    private const string c_SuccessMusicID = "CM_Triumph";
    private const float c_TimeToFadeOutGameMusic = 1.0f;
    /// <summary>
    /// Shows the processing text; SetRank also falls back to it for tiers out of range.
    /// </summary>
    private const int c_invalidRank = -1;

    [SerializeField]
    DrateLinMeshPro       m_rankPointsChangeValue;

    [SerializeField]
    DrateLinMeshPro       m_rankPointsTotal;

    [SerializeField]
    DrateLinMeshPro       m_valourMedalsGaigned;

    [SerializeField]
    RectTransform       m_valourMedalsSpewPos;

    [SerializeField]
    DrateLinMeshPro       m_errorPostingScoreMsg;
    
    [SerializeField]
    Image				m_rankImg;
	
	[SerializeField]
	DrateLinMeshPro		m_rank;

	[SerializeField]
	DrateLinMeshPro		m_rankTopN;

    [SerializeField]
    LeaderboardPanel        m_leaderboard;

    [SerializeField]
    GameObject              m_loadingContent;

    [SerializeField]
    GameObject              m_loadedContent;

    /// <summary>
    /// Set once the posted score's outcome, rank data or error, has been shown, so Process acts on
    /// it only once; Enter clears it.
    /// </summary>
    bool                    m_refreshedWhenScorePosted = false;

    string m_activeMissionName = String.Empty;

    /// <summary>
    /// Added back to the spew offset in Process, after the origin has moved left by the medal
    /// text's full width.
    /// </summary>
    const float k_halfCurrencyIconW = 20.0f;

    [SerializeField]
    GameObject m_devContent;

	public UIScreen_MultiplayerResultsScreen()
	{

	}

	public override void Enter()
	{
        base.Enter();

        m_devContent.SetActive(false);

        GameDataPeriodicChallengeBase activePC = GameData.GetInstance().GetActivePeriodicChallenge();

        // Used only for the ad analytics events; stays empty when no challenge is active.
        m_activeMissionName = String.Empty;
        if(activePC != null)
        {
            m_activeMissionName = activePC.LeaderboardID;
        }
        
        // Points the panel at the active challenge's board and resets it without asking for data;
        // the data is fetched once the score is posted.
        RefreshLeaderboard(requestDataNow: false);

        m_loadedContent.SetActive(false);
        m_loadingContent.SetActive(true);
        m_refreshedWhenScorePosted = false;

        PTMusic.GetInstance().StopCurrentMusic(0.1f);

        if (GameData.GetInstance().GetMultiplayerData().GetLastMatchResult())
            PTAudio.GetInstance().Play("MissionSuccess", transform.position, false);
        else
            PTAudio.GetInstance().Play("MissionFail", transform.position, false);
    }

	public override void Process ( float fTimeStep )
	{
        if (m_eScreenState == PTUIScreenState.Active)
		{
            UICurrencyBar.GetInstance().LockDisplay(false, false);
        }

        // Update the UI when the score is posted.
        if(m_refreshedWhenScorePosted == false)
        {
            // Nothing changes while the change is not yet available, so the loading content stays
            // up.
            if(GameData.GetInstance().GetMultiplayerData().GetIsRankPointChangeAvailable())
            {
                var rankPointChangeData = GameData.GetInstance().GetMultiplayerData().GetRankPointChange();
                // Available but null means posting failed: the else branch shows the backend error
                // and hides both the loading and loaded content.
                if (rankPointChangeData != null)
                {
                    // RP Gained/Lost + Current Rank Changes
                    m_rankPointsChangeValue.text = rankPointChangeData.RankPointDifferenceFromOld.ToString();
                    m_rankPointsTotal.text = rankPointChangeData.NewRankPoints.ToString();

                    // VM Changes
                    m_valourMedalsGaigned.text = "x " + rankPointChangeData.ValourMedalsEarnedForMatch;
                    m_errorPostingScoreMsg.gameObject.SetActive(false);

                    Vector3 currencySpewOffSet = Vector3.zero;
                    // Moves the spew origin left by twice the text's extent, then right by half an
                    // icon; an extent of 30 gives x = -60 + 20 = -40.
                    currencySpewOffSet.x = -m_valourMedalsGaigned.bounds.extents.x * 2.0f + k_halfCurrencyIconW;

                    // Caps only the animation: 40 medals spew 25 coins while all 40 are added
                    // below.
                    int spewAmount = Mathf.Min(rankPointChangeData.ValourMedalsEarnedForMatch, 25);
                    UICurrencySpew.GetInstance().Spew( ECurrencyType.ValourMedal, m_valourMedalsSpewPos, currencySpewOffSet, false, spewAmount );

                    GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();
                    // Zero or negative amounts add nothing.
                    if(rankPointChangeData.ValourMedalsEarnedForMatch > 0)
                        playerData.AddCurrency(rankPointChangeData.ValourMedalsEarnedForMatch, ECurrencyType.ValourMedal);

                    // Uses the default requestDataNow of true, so the leaderboard data is fetched
                    // now that the score is posted.
                    RefreshLeaderboard();
                    
                    int newRank = rankPointChangeData.Rank;
                    SetRank(newRank);

                    m_loadedContent.SetActive(true);
                    m_loadingContent.SetActive(false);
                    m_refreshedWhenScorePosted = true;
                }
                else
                {
                    string errorCode = GameData.GetInstance().GetMultiplayerData().GetRankPointCustomError();

                    m_errorPostingScoreMsg.gameObject.SetActive(true);
                    m_errorPostingScoreMsg.text = GetDisplayErrorForBackednError(errorCode);

                    m_loadedContent.SetActive(false);
                    m_loadingContent.SetActive(false);
                    m_refreshedWhenScorePosted = true;
                }
            }
        }
	}

    /// <summary>
    /// Maps a backend error code to display text; null and unknown codes give the unavailable
    /// header. The Contains checks run after the switch and override it: "no_active_matches_found"
    /// anywhere, or "timeout" in any letter case, so "Request Timeout" also gives the header.
    /// </summary>
    private string GetDisplayErrorForBackednError( string serverError )
    {
        string stringTableCode = "STR_PC_UNAVAILABLE_DIALOG_HEADER";
        
        if(serverError != null)
        {
	        switch (serverError)
	        {
	        	case "no_connection":
	        		stringTableCode = "STR_TOOLTIP_PC_DISCONNECTED";
	        		break;
	        	case "match_challenge_index_mismatch":
                    stringTableCode = "STR_REPORT_MP_MATCH_WRONG_SEASON";
	        		break;
	        	case "failed_to_find_multiplayer_periodic_challenge":
                    stringTableCode = "STR_PC_UNAVAILABLE_DIALOG_HEADER";
	        		break;
	        	default:
	        		break;
	        }

            if(serverError.Contains("no_active_matches_found"))
            {
                stringTableCode = "STR_PC_UNAVAILABLE_DIALOG_HEADER";
            }
            else if (serverError.ToLower().Contains("timeout"))
            {
                stringTableCode = "STR_PC_UNAVAILABLE_DIALOG_HEADER";
            }
        }

        return GameText.Get(stringTableCode);
    }

	/// <summary>
	/// Leaves to the front end and starts the briefing music, then clears the low pass filters on
	/// music and sound.
	/// </summary>
	public void ContinueButtonPressed()
	{		
		Game.GetInstance().ExitUI( EExitUIType.ExitToFE );
		PTMusic.GetInstance().PlayMusic("CM_Briefing", true, 0.00001f, 1.0f, 0.0f, true, 1.0f);

		OnExitScreen();
	}

	public void OnExitScreen()
	{
		PTMusic.GetInstance().DisableLowPassFilter();
		PTAudio.GetInstance().DisableLowPassFilter();
	}

	/// <summary>
	/// The leaderboard id is split at its first two dots into three parts, "a.b.c" giving "a", "b"
	/// and "c". It needs at least two dots; any further dots stay in the last part, so "a.b.c.d"
	/// gives "c.d".
	/// </summary>
	void RefreshLeaderboard(bool requestDataNow = true)
	{
        if(m_leaderboard != null)
        {
            string activeChallengeID = GameData.GetInstance().GetActivePeriodicChallenge().LeaderboardID;

            // split the ccy.vt.vp string
            int iFirstSplit     = activeChallengeID.IndexOf(".");
            int iSecondSplit    = activeChallengeID.IndexOf(".", iFirstSplit + 1);

            string strCcy       = activeChallengeID.Substring(0, iFirstSplit);
            string strVT        = activeChallengeID.Substring(iFirstSplit + 1, iSecondSplit - (iFirstSplit + 1));
            string strVP        = activeChallengeID.Substring(iSecondSplit + 1);

            m_leaderboard.gameObject.GetComponent<LeaderboardPanel>().Refresh(strCcy, strVT, strVP, LeaderboardView.Default, requestDataNow);  

            // Only the fetch-less call from Enter resets the board, clearing what was shown
            // before.
            if(requestDataNow == false)
                m_leaderboard.Reset();
        }
	}

	/// <summary>
	/// Tiers are 1-based while the top-N string and icon lookups are 0-based, so tier 3 uses index
	/// 2. A tier below 1 or above the icon count calls back into the invalid case, which shows the
	/// processing text with a fixed icon.
	/// </summary>
	void SetRank( int rankTier )
	{
		if( rankTier == c_invalidRank )
		{
			m_rank.text = GameText.Get("STR_DAILY_RANK_PROCESSING");
            m_rankImg.sprite = UIIcons.GetInstance().GetMultiplayerRankIcon(5);
        }
		else
		{
			if( rankTier < 1 || rankTier > UIIcons.GetInstance().m_MultiplayerRanks.Count )
			{
				// Fail safe, should never get here but defaulting to 'processing' if lower or higher than possible rankTier (just to be safe)
				SetRank( c_invalidRank );
				return;
			}
			
			var pcRewards = GameData.GetInstance().GetActivePeriodicChallenge().GetChallengeData().m_ChallengeRewards;
            m_rankTopN.text = pcRewards.GetTopPlayersString(PeriodicChallengeRewards.StringType.TopXPlayers, rankTier - 1);
			m_rank.text = GameDataPeriodicChallengeBase.GetRankString( GameDataPeriodicChallengeBase.RankStringType.Short, PeriodicChallengeContext.Multiplayer, rankTier );
            m_rankImg.sprite = UIIcons.GetInstance().GetMultiplayerRankIcon(rankTier - 1);
            m_rankImg.enabled = true;
		}
	}

    /// <summary>
    /// Records the ad start before the base class runs the ad.
    /// </summary>
    protected override void WatchAdForFreeAttempt()
    {
        Analytics.GetCastedInstance().RecordEvent_AdVideoStarted("DailyChallengeResultsScreen_FreeAttempt", m_activeMissionName);
        base.WatchAdForFreeAttempt();
    }

    protected override void FinishedWatchingAd(bool isAllowReward)
    {
        base.FinishedWatchingAd(isAllowReward);

        Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("MultiplayerResultsScreen_FreeAttempt", isAllowReward, m_activeMissionName);
    }

    /// <summary>
    /// If the stats tracker never saw the ad finish, the close is recorded as a finish with no
    /// reward allowed.
    /// </summary>
    protected override void ClosedVideoAd()
    {
        base.ClosedVideoAd();
        
        if(Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished() == false)
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("MultiplayerResultsScreen_FreeAttempt", false, m_activeMissionName);
    }
}
