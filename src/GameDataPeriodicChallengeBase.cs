/*
 * Tracks one periodic challenge for the player by wrapping the server-provided
 * PeriodicChallengeData. Alongside it, it keeps local attempt counters, retry costs, cached rank
 * results and a list of recently entered leaderboard IDs. Init and RefreshPeriodicChallengeData
 * swap in new data: a changed challenge index resets every counter, while a passed
 * NextTimeResetCosts resets only the cost counters, and the knight state is then rebuilt. Loading
 * a challenge level charges hard currency unless an advert was watched, then requests a save.
 * Ending a challenge either reports multiplayer results or posts the score. Rank requests go
 * through the back end with OnScorePostSuccess as callback and are throttled to one per two
 * minutes.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Globalization;






// Used to represent each periodic challenge that the user can potentially take on

public class GameDataPeriodicChallengeBase
{

	/* 
	 * This field MUST be kept in sync on the server side (prod scripts).
	 * Gameplay checks for low level periodic challenges will not match up if this number changes.
	 */
	protected const int PLAYER_LEVEL_WARN_THRESHOLD = 15;

    public int Seed { get { return m_challengeData.m_ChallengeState.Seed; } }

	protected static DateTime s_defaultDate = new DateTime(1970, 1, 1);
	/// <summary>
	/// Ten-minute window that isProcessingRewards applies after StartDate (auto-restarted events)
	/// and after EndDate.
	/// </summary>
	protected static TimeSpan s_processingResultsTime = new TimeSpan(0, 10, 0);
	/// <summary>
	/// Minimum gap between rank requests, enforced in RequestRankRefresh and re-armed after a score
	/// post.
	/// </summary>
	private static TimeSpan s_minTimeBetweenRankRefreshes = new TimeSpan(0,2,0);

    public int Level { get { return m_challengeData.m_ChallengeKnight.Level; } }

    public ItemQuality ItemQuality { get { return m_challengeData.m_ChallengeKnight.Quality; } }
    public string Livery { get { return m_challengeData.m_ChallengeKnight.Livery; } }
	public bool ScorePosted { get { return m_scorePosted; } }

	public TimeSpan TimeRemaining
	{
		// Goes negative once the synced server clock passes EndDate; GetFormattedTimeRemaining and
		// IsChallengeEnterable rely on that sign.
		get { return m_challengeData.m_ChallengeState.EndDate.Subtract( BackEnd.GetInstance().GetCurrentSyncedUTCTime() ); }
	}

    public int ChallengeIndex { get { return m_challengeData.m_ChallengeState.ChallengeIndex; } }
    public string LeaderboardID { get { return m_challengeData.m_ChallengeState.LeaderboardID; } }
	public int RescanOpponentCost { get { return m_challengeData.m_ChallengeState.RescanOpponentCost; } }
	public int MaxVideoAdsRescansPerDay { get { return m_challengeData.m_ChallengeState.MaxVideoAdsRescansPerDay; } }

	/// <summary>
	/// Null until Init. Only GetSpecialType, PopulateKnightState and the formatted name,
	/// description and info getters check for null, so Init must run before any other member is
	/// used.
	/// </summary>
	protected PeriodicChallengeData m_challengeData;
	private int m_lastChallengeIndexAvailable;
	private int m_attemptCount;
	private int m_videoAdvertAttemptsCount;
	/// <summary>
	/// Number of paid retries so far; GetReplayCost uses it as the index into RetryCosts, so it
	/// sets the price of the next paid attempt.
	/// </summary>
	private int m_hardCurrencyAttemptCount = 0;
	/// <summary>
	/// Set by SetWatchedAdvertForAttempt and consumed by OnPeriodicChallengeLevelLoaded, which
	/// makes that one attempt free and then clears the flag.
	/// </summary>
	private bool m_watchedAdvertForAttempt = false;
    protected System.Action<string> m_onPCRefreshed;

	/// <summary>
	/// Set true by the rank callback and cleared on every level load.
	/// </summary>
	private bool m_scorePosted;
	public int m_playerScore = 0;

	/// <summary>
	/// Starts at the epoch, earlier than any real synced time, so the first RequestRankRefresh is
	/// never throttled.
	/// </summary>
	private DateTime m_nextRankRefreshTime = new DateTime(1970, 1, 1);
	/// <summary>
	/// DateTime.MinValue is earlier than any device time, so the first refresh after a fresh start
	/// takes the time-based cost reset branch unless the index changed.
	/// </summary>
	private DateTime m_nextTimeResetCosts = DateTime.MinValue;
	/// <summary>
	/// -1 for rank and tier means no rank result has arrived yet.
	/// </summary>
	public int m_playerRank = -1;
	public int m_totalRanked = 0;
	public int m_rankTier = -1;

	/// <summary>
	/// Holds either a private KnightState built for a fixed-knight challenge or the very same
	/// object returned by GetMainKnightState; PopulateKnightState swaps the reference rather than
	/// editing the shared one.
	/// </summary>
	protected KnightState m_knightState = new KnightState();

	/// <summary>
	/// Leaderboard IDs of events the player finished; saved per challenge by the collection and
	/// pruned against the state's History.
	/// </summary>
	private List<string> m_recentlyEnteredEvents = new List<string>();

	/// <summary>
	/// Counters are zeroed here; the collection then loads saved values and calls
	/// RefreshPeriodicChallengeData, which sees them.
	/// </summary>
	public void Init(PeriodicChallengeData pcData)
	{
        m_challengeData = pcData;
		ResetProgress();
	}

	/// <summary>
	/// Clears every cached rank field and rewinds the throttle so the next RequestRankRefresh goes
	/// out at once.
	/// </summary>
	public void ResetRanksOnAccountChange()
	{
		m_playerScore = 0;
		m_playerRank = -1;
		m_totalRanked = 0;
		m_rankTier = -1;
		m_nextRankRefreshTime = new DateTime(1970, 1, 1);
	}

	public void ForceRankRefresh()
	{
		// Rewinding to the epoch makes the throttle check pass, so a request is sent whenever the
		// back end is logged in.
		m_nextRankRefreshTime = new DateTime(1970, 1, 1);
		RequestRankRefresh();
	}

    public string GetChallengeID()
    {
        return m_challengeData.m_challengeID;
    }

	public PeriodicChallengeData GetChallengeData()
	{
		return m_challengeData;
	}

	public int LastChallengeIndexAvailable
	{
		get{ return m_lastChallengeIndexAvailable; }
		set{ m_lastChallengeIndexAvailable = value; }
	}

	public DateTime NextTimeResetCosts
	{
		get{ return m_nextTimeResetCosts; }
		set{ m_nextTimeResetCosts = value; }
	}

	public int AttemptCount
	{
		get{ return m_attemptCount; }
		set{ m_attemptCount = value; }
	}

	/// <summary>
	/// Overwritten on every GetReplayCost call; the initial value is only seen before that first
	/// call.
	/// </summary>
	protected int m_replayCost = 20000;

	public int HardCurrencyAttemptCount
	{
		get{ return m_hardCurrencyAttemptCount; }
		set{ m_hardCurrencyAttemptCount = value; }
	}

	public int AdvertAttemptCount
	{
		get{ return m_videoAdvertAttemptsCount; }
		set{ m_videoAdvertAttemptsCount = value; }
	}

	public List<string> RecentlyEnteredEvents
	{
		get{ return m_recentlyEnteredEvents; }
		set{ m_recentlyEnteredEvents = value; }
	}

	public string GetFormattedTimeRemaining()
	{
		// Above 36 hours shows whole days, truncated: 50 hours gives TotalDays 2.08 and so 2 days.
		// Otherwise it shows hours, minutes and seconds.
		if( TimeRemaining.TotalHours > 36.0f )
		{
			return GameText.GetDays( (int)TimeRemaining.TotalDays );
		}
		return GameText.GetHoursMinsSecs( TimeRemaining );
	}

	public bool ShouldWarnPlayerAboutLevel()
	{
		if( m_challengeData.m_ChallengeKnight.UsePlayerKnight )
		{
			// Only applies when the player's own knight is used. For example, MaxLevel 40 with the
			// player at level 25 gives a difference of 15, which triggers the warning.
			int levelsDifference = m_challengeData.m_ChallengeDef.MaxLevel - GameData.GetInstance().GetPlayerData().GetCurrentLevel();
			return( levelsDifference >= PLAYER_LEVEL_WARN_THRESHOLD );
		}
		return false;
	}

	public void RefreshPeriodicChallengeData(PeriodicChallengeData pcData)
	{
		// These flags are read before m_challengeData is replaced. The Multiplayer check therefore
		// sees the previous definition, and the index is compared with the last recorded or saved
		// one, which defaults to 0.
		bool isNextPeriodicChallenge = ( LastChallengeIndexAvailable != pcData.m_ChallengeState.ChallengeIndex );
		bool reachedTimeLimitForResettingCosts = ( NextTimeResetCosts < PTAntiCheatTime.GetDeviceDateTimeUTC() );
		bool resetProgressForDebugging = ( m_challengeData.m_ChallengeDef.GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer );

		m_challengeData = pcData;

		// Reset progress on a new event and Multiplayer ONLY
		if( isNextPeriodicChallenge || ( resetProgressForDebugging && Input.GetKey( KeyCode.LeftShift ) ) )
		{
			ResetProgress();
			SetNextTimeResetCost();

			if( resetProgressForDebugging )
			{
				GameData.GetInstance().GetMultiplayerData().OnStartNewMultiplayerEvent();
			}
		}
		else if( reachedTimeLimitForResettingCosts )
		{
			// Reset costs (time-based)
			ResetCosts();
			SetNextTimeResetCost();
		}

		// Recorded after the comparison so the next refresh detects the following event.
		LastChallengeIndexAvailable = pcData.m_ChallengeState.ChallengeIndex;

		// The knight is rebuilt on every refresh because the knight definition comes with the new
		// data.
		PopulateKnightState();
	}

	public void SetNextTimeResetCost()
	{
		DateTime startTime = GetChallengeData().m_ChallengeState.StartDate;
		int costResetInHoursValue = 2400; // Failsafe
		if( (ServerSettingsInterface.GetInstance() != null ) )
		{
			costResetInHoursValue = ServerSettingsInterface.GetInstance().GetInt( "PeriodicChallenge.CostResetEveryXHours", 2400 );
		}
		// Steps forward from StartDate in whole periods of the server setting (2400 hours when
		// settings are unavailable) until it passes device UTC now. For example, a start at 00:00
		// with a 24-hour period and now at 10:00 on day 3 gives 00:00 on day 4. A StartDate
		// already in the future is returned unchanged.
		while( startTime < PTAntiCheatTime.GetDeviceDateTimeUTC() )
		{
			startTime = startTime.AddHours( costResetInHoursValue ); // Reset costs X hours after the beginning of every event
		}
		NextTimeResetCosts = startTime;
	}

	public void ResetProgress()
	{
        // ResetProgress clears all three counters, while ResetCosts clears only the two that drive
        // pricing and advert limits.
        m_attemptCount = 0;
		m_hardCurrencyAttemptCount = 0;
		m_videoAdvertAttemptsCount = 0;
	}

	public void ResetCosts()
	{
		m_hardCurrencyAttemptCount = 0;
		m_videoAdvertAttemptsCount = 0;
	}

	public bool IsChallengeEnterable()
	{
        // Checks run in order: back-end login, valid synced time, feature unlock (Multiplayer for
        // multiplayer challenges, DailyChallenge otherwise), active state, not past EndDate,
        // outside the processing window, and positive TimeRemaining.
        if( !BackEnd.GetInstance().IsGameSparksLoggedIn )
        {
            return false;
        }

		if( !BackEnd.GetInstance().IsSyncedTimeValid() )
		{
			return false;
		}

		GameData.FeatureAccess featureRequired = GameData.FeatureAccess.DailyChallenge;
		PeriodicChallengeSpecialType specialType = GetSpecialType();
		if( specialType == PeriodicChallengeSpecialType.Multiplayer )
		{
			featureRequired = GameData.FeatureAccess.Multiplayer;
		}

		bool isFeatureUnlocked = GameData.GetInstance().IsFeatureUnlocked( featureRequired );
		if( !isFeatureUnlocked )
		{
			return false;
		}

		if( m_challengeData.m_ChallengeState.Active )
		{
			DateTime now = BackEnd.GetInstance().GetCurrentSyncedUTCTime();
            if ( now <= m_challengeData.m_ChallengeState.EndDate && !isProcessingRewards())
			{
				if( TimeRemaining.TotalSeconds > 0 )
				{
					return true;
				}
			}
		}

		return false;
	}

    public void PopulateKnightState()
    {
        if( m_challengeData != null )
        {
			if( !m_challengeData.m_ChallengeKnight.UsePlayerKnight )
			{
				// If the field still points at the main knight from an earlier player-knight
				// setup, a fresh object is allocated so generating the special inventory cannot
				// overwrite the player's own knight.
				if( m_knightState == GameData.GetInstance().GetMainKnightState() )
				{
					m_knightState = new KnightState();
				}
				m_knightState.Level = m_challengeData.m_ChallengeKnight.Level;
				Inventory inventory = GameData.GetInstance().GetInventory();
				// Fills m_knightState from the knight definition, the challenge seed and the four
				// loadout slots.
				inventory.GeneratePeriodicChallengeSpecialKnightInventory( m_challengeData.m_ChallengeKnight, m_challengeData.m_ChallengeState.Seed, this.GetWeaponLoadout(), m_knightState );
				m_knightState.ApplySpecialLivery( this.Livery ); // Valid livery (if any).
			}
			else
			{
				// Use current knight state
				m_knightState = GameData.GetInstance().GetMainKnightState();
			}
        }
    }

	public KnightState GetKnightState()
	{
		return m_knightState;
	}

	public bool WasRecentlyEntered( int maxEventsAgo = 1 )
	{
		List<string> history = m_challengeData.m_ChallengeState.History;
		for( int i = 0; i < history.Count; i++ )
		{
			// Walks History newest first, where i counts events back from the latest. With History
			// [A, B, C] and the default maxEventsAgo of 1, only C and B are checked against the
			// entered list.
			int historyIndex = ( history.Count - 1 ) - i;
			if( i <= maxEventsAgo )
			{
				if( m_recentlyEnteredEvents.Contains( history[historyIndex] ) )
				{
					return true;
				}
			}
		}
		return false;
	}

	public void RemoveOldEntriesFromRecentlyEnteredEvents()
	{
		// Builds a new list and keeps only entries still present in History, in their original
		// order.
		List<string> oldEntries = m_recentlyEnteredEvents;
		m_recentlyEnteredEvents = new List<string>();
		List<string> history = m_challengeData.m_ChallengeState.History;
		for( int i = 0; i < oldEntries.Count; i++ )
		{
			if( history.Contains( oldEntries[i] ) )
			{
				m_recentlyEnteredEvents.Add( oldEntries[i] );
			}
		}
	}

	public void OnChallengeEnded(bool bSuccess)
	{
		if( GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer )
		{
			// Multiplayer results are reported for both wins and losses, whereas the single-player
			// branch acts only on success.
			ReportMultiplayerResults( bSuccess );

			if(  GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer )
			{
				if( bSuccess )
				{
					GameData.GetInstance().GetStatTracker().Increment( "MultiplayerBattlesWon" );

				}
				else
				{
					GameData.GetInstance().GetStatTracker().Increment( "MultiplayerBattlesLost" );
				}
			}
		}
		else
		{
			if( bSuccess )
			{
				ScoreDataResults results = ScoreData.GetInstance().GetResults();
				// Posts the final score from ScoreData and fetches rank, tier and participant
				// count in the same request.
				BackEnd.GetInstance().RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(
					m_challengeData.m_challengeID,
					m_challengeData.m_ChallengeState.ChallengeIndex,
					OnScorePostSuccess,
					results.m_totalScore );
				// Re-arms the two-minute throttle from the moment of posting.
				m_nextRankRefreshTime = BackEnd.GetInstance().GetCurrentSyncedUTCTime() + s_minTimeBetweenRankRefreshes;
				
				// Mark down that we just played this event
				string leaderboardID = m_challengeData.m_ChallengeState.LeaderboardID;
				if( !m_recentlyEnteredEvents.Contains( leaderboardID ) )
				{
					m_recentlyEnteredEvents.Add( leaderboardID );
				}
				// Called after adding so the new ID survives only if it already appears in
				// History.
				RemoveOldEntriesFromRecentlyEnteredEvents();
				
				GameData.GetInstance().GetQuestSystem().HandleQuestEvent( EQuestEvent.PeriodicChallenge, null, null );
			}
		}
		// Runs in every case and rewinds the throttle set above, so a successful single-player end
		// also sends a rank-only request right after the score post.
		ForceRankRefresh();
	}

	public void RequestRankRefresh()
	{
		if (BackEnd.GetInstance().IsGameSparksLoggedIn)
		{
			DateTime now = BackEnd.GetInstance().GetCurrentSyncedUTCTime();
			if( now > m_nextRankRefreshTime )
			{
				m_nextRankRefreshTime = now + s_minTimeBetweenRankRefreshes;
				// Passes -1 in the score position, where OnChallengeEnded passes the total score.
				BackEnd.GetInstance().RequestPeriodicChallengeRankAndTierAndParticipantCountAndOptionallyPostScore(
                    m_challengeData.m_challengeID,
					m_challengeData.m_ChallengeState.ChallengeIndex,
					OnScorePostSuccess,
					-1 );
			}
		}
	}

	/// <summary>
	/// Also handles the replies to rank-only requests, so ScorePosted becomes true after any
	/// successful reply.
	/// </summary>
	private void OnScorePostSuccess(int score, int rank, int tier, int numEntries)
	{
		m_playerRank = rank;
		m_playerScore = score;
		m_rankTier = tier;
		m_totalRanked = numEntries;
		m_scorePosted = true;
	}

	private void OnScorePostFail(string failReason)
	{
		// Only this failure reason queues a dialog; any other reason is ignored.
		if (failReason == "PostingPastAllowedTime")
		{
			PTUIDialogDefinition dialog = PTUIDialogManager.GetListedDialogDef("DialogDef_PeriodicChallengePostedTooLate");
			PTUIDialogManager.QueueDialog(dialog, PTUIDialogManager.BackgroundMode.Blur, 0f);
		}
	}

	public bool HasEnoughToPayToReplay()
	{
		// Compares held hard currency against the price GetReplayCost computes for the next paid
		// attempt.
		int playerHardCurrency = GameData.GetInstance().GetPlayerData().GetCurrency(ECurrencyType.Hard);
		return( playerHardCurrency >= this.GetReplayCost() );
	}

	public virtual void OnPeriodicChallengeLevelLoaded()
	{
		if( !m_watchedAdvertForAttempt )
		{
			// This is done on level load due to how the game handles purchase failures,
			// accidentally retrying a level, and other edge cases
			GameData.GetInstance().GetPlayerData().SubtractCurrency(this.GetReplayCost(), ECurrencyType.Hard);
			// The transaction label uses the paid-attempt count before it is incremented below.
			PTDeltaDNATransaction transaction = AnalyticsHelper.CreatePurchaseTransaction(
				Analytics.GetCurrentMissionName(),
				"Purchased Reattempt - Attempt " + m_hardCurrencyAttemptCount.ToString(),
				ECurrencyType.Hard,
				this.GetReplayCost(), null);
			Analytics.GetCastedInstance().RecordEvent_Transaction(transaction, false);
			m_hardCurrencyAttemptCount += 1;
		}
		else
		{
			m_videoAdvertAttemptsCount += 1;
		}

		m_attemptCount += 1;
		// Clearing the flag here limits each watched advert to exactly one attempt.
		m_watchedAdvertForAttempt = false;
		m_scorePosted = false;
		GameData.GetInstance().RequestSaveGame();
	}

    public int GetReplayCost()
    {
		if( GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer )
		{
			// Multiplayer always charges the first cost, so RetryCosts needs at least one entry.
			m_replayCost = m_challengeData.m_ChallengeDef.RetryCosts[0];
		}
		else
		{
			// Clamps to the last cost, so with costs [0, 50, 100] and five paid attempts the index
			// is min(2, 5) = 2, giving 100.
			m_replayCost = m_challengeData.m_ChallengeDef.RetryCosts[Math.Min(m_challengeData.m_ChallengeDef.RetryCosts.Count - 1, m_hardCurrencyAttemptCount)];
		}

        return this.m_replayCost;
    }

    public ItemSubType[] GetWeaponLoadout()
    {
        // Slot order is gun, cannon, carapace, melee.
        ItemSubType[] loadout = new ItemSubType[]
        {
            this.m_challengeData.m_ChallengeKnight.GunSlot,
            this.m_challengeData.m_ChallengeKnight.CannonSlot,
            this.m_challengeData.m_ChallengeKnight.CarapaceSlot,
            this.m_challengeData.m_ChallengeKnight.MeleeSlot
        };

        return loadout;
    }

	public string GetEnvironment()
	{
        return this.m_challengeData.m_ChallengeState.Environment;
	}

	public string GetRandomEnvironment()
	{
		string enviroID = GetEnvironment();

		List<string> possibleEnvironments = new List<string>();
		possibleEnvironments.Add(enviroID);
		if( ( GetChallengeData().m_ChallengeDef.AllowedAltEnvironmentIDs != null ) && ( GetChallengeData().m_ChallengeDef.AllowedAltEnvironmentIDs.Count > 0 ) )
		{
			possibleEnvironments.AddRange(GetChallengeData().m_ChallengeDef.AllowedAltEnvironmentIDs);
		}

		// Random.Range with ints excludes the upper bound, so each listed environment, including
		// the base one, is equally likely; an ID listed twice is picked twice as often.
		string ret = possibleEnvironments[UnityEngine.Random.Range(0, possibleEnvironments.Count)];
		return ret;
	}

	public int GetLBRankTier()
	{
		return this.m_rankTier;
	}

	public float GetRankPercentage(int iRankIndex)
	{
		return m_challengeData.m_ChallengeRewards.Tiers[iRankIndex];
	}

	public List<float> GetAllRankPercentages()
	{
		return m_challengeData.m_ChallengeRewards.Tiers;
	}

	public string GetCurrentDateInLBFormat()
	{
		return m_challengeData.m_ChallengeState.StartDay;
	}

	public TimeSpan GetDateTimeLeft()
	{
		return m_challengeData.m_ChallengeState.EndDate.Subtract( BackEnd.GetInstance().GetCurrentSyncedUTCTime() );
	}

	public string GetLiveryID()
	{
		return m_challengeData.m_ChallengeKnight.Livery;
	}

	public bool isProcessingRewards()
	{
		DateTime currentTime = BackEnd.GetInstance().GetCurrentSyncedUTCTime();
		// True during the first ten minutes after StartDate for an auto-restarted event. For
		// example, StartDate 12:00 makes 12:05 processing but not 12:10.
		bool isProcessing = currentTime < m_challengeData.m_ChallengeState.StartDate + s_processingResultsTime && m_challengeData.m_ChallengeState.WasAutoRestarted;

        // We've ended and are awaiting the start of the next event
		isProcessing |= currentTime > m_challengeData.m_ChallengeState.EndDate && currentTime <= m_challengeData.m_ChallengeState.EndDate + s_processingResultsTime;

		return isProcessing;
	}

	public bool DoesPlayerMeetRequirements()
	{
		// Checks the player's main knight, not the challenge knight; the level and gear-rating
		// bounds are inclusive.
		KnightState playerKnight = GameData.GetInstance().GetMainKnightState();
		int playerLevel = playerKnight.Level;
		int playerRating = playerKnight.CalcTotalGearScore();

		PeriodicChallengeDef def = GetChallengeData().m_ChallengeDef;
		// Despite the names, these flags are true when the player falls outside a bound.
		bool pcHasMaxLevel = ( playerLevel > def.MaxLevel );
		bool pcHasMinLevel = ( playerLevel < def.MinLevel );
		bool pcHasMaxRating = ( playerRating > def.MaxGearRating );
		bool pcHasMinRating = ( playerRating < def.MinGearRating );

		// Will check restrictions using player's Current Status
		return !( pcHasMinLevel || pcHasMaxLevel || pcHasMinRating || pcHasMaxRating );
	}

	public void PurchaseSuccessful()
	{

	}

	public void SetWatchedAdvertForAttempt()
	{
		m_watchedAdvertForAttempt = true;
	}

	public bool IsAdvertAttemptAvailable()
	{
		// Adverts stay available while the count is below RetryAttemptsWithAdvert; ResetCosts and
		// ResetProgress restore them.
		return ( m_videoAdvertAttemptsCount < m_challengeData.m_ChallengeDef.RetryAttemptsWithAdvert );
	}

	public string GetFormattedEventDescription()
	{
		string ret = string.Empty;
		if( m_challengeData != null )
		{
			ret = GameText.Get( m_challengeData.m_ChallengeDef.ChallengeDesc );
			if( !m_challengeData.m_ChallengeKnight.UsePlayerKnight )
			{
				// Only fixed-knight challenges fill the text's placeholder with the knight level.
				ret = string.Format( ret, Level );
			}
		}
		return ret;
	}

	public string GetFormattedEventName()
	{
		string ret = string.Empty;
		if( m_challengeData != null )
		{
			ret = GameText.Get( m_challengeData.m_ChallengeDef.ChallengeName ).ToUpper();
		}
		return ret;
	}

	public string GetFormattedEventInfo()
	{
		string ret = string.Empty;
		if( m_challengeData != null )
		{
			ret = GameText.Get( m_challengeData.m_ChallengeDef.ChallengeInfo );
		}
		return ret;
	}

	public string GetFormattedChallengeNumberOrDateString( string leaderboardId, bool shortVersion = false )
	{
		// Expects at least two dots: the text between the first and second dot is the type, and
		// everything after the second dot is the index.
		int firstDot = leaderboardId.IndexOf(".");
		int secondDot = leaderboardId.IndexOf(".",firstDot+1);
		string type = leaderboardId.Substring(firstDot+1, secondDot - (firstDot+1) );
		string index = leaderboardId.Substring(secondDot+1);

		// Get Date
		if ( type == "date" )
		{
			// Parse Date
			DateTime eventDate;
			// The date form requires the index to be exactly eight digits in ddMMyyyy order,
			// parsed with the invariant culture.
			bool success = DateTime.TryParseExact(
				index, "ddMMyyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out eventDate );
			if ( success )
			{
				// Shown in the device's current-culture short date pattern.
				string eventDateString = eventDate.ToString (System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
				
				if ( shortVersion )
				{
					return eventDateString;
				}

				return String.Format(GameText.Get("STR_EVENT_DATEEVENT",false), eventDateString);
			} 
			else
			{
				return "[Error parsing date!]";
			}
		}
 
		// Get Number (digits between the first and second underscore)
		StringBuilder sb = new StringBuilder();
		int underscoreCount = 0;
		// Keeps only digits seen after exactly one underscore, so an index of x_12_y yields 12.
		foreach (char c in index)
		{
			if (c == '_')
			{
				underscoreCount++;
			}
			if (c >= '0' && c <= '9' && underscoreCount == 1)
			{
				sb.Append (c);
			}
		}
		String number = sb.ToString ();

		if ( GetSpecialType() == PeriodicChallengeSpecialType.Multiplayer )
		{
			return String.Format(GameText.Get("STR_SEASON_NUMBEREDSEASON",false), number);
		}
		return String.Format(GameText.Get("STR_EVENT_NUMBEREDEVENT",false), number);
	}

	public string GetLeaderboardPartitionValue()
	{
		string leaderboardId = LeaderboardID;
		int firstDot = leaderboardId.IndexOf(".");
		int secondDot = leaderboardId.IndexOf(".",firstDot+1);
		// Returns the same text after the second dot that GetFormattedChallengeNumberOrDateString
		// treats as the index.
		string partitionValue = leaderboardId.Substring(secondDot+1);
		
		return partitionValue;
	}

	public PeriodicChallengeSpecialType GetSpecialType()
	{
		PeriodicChallengeSpecialType specialType = PeriodicChallengeSpecialType.None;
		// Falls back to None when data or definition is missing, so it can be called before Init.
		if( m_challengeData != null && m_challengeData.m_ChallengeDef != null)
		{
			return m_challengeData.m_ChallengeDef.GetSpecialType();
		}
		return specialType;
	}

	private void ReportMultiplayerResults(bool localPlayerWonMatch)
	{
		if( localPlayerWonMatch )
		{
			GameData.GetInstance().GetMultiplayerData().ReportMatchWin();
		}
		else
		{
			GameData.GetInstance().GetMultiplayerData().ReportMatchLoss();
		}
	}

	public GameDataChallenge GetRandomPeriodicChallenge_Challenge(GameDataLevel level)
	{
		GameDataChallenge challenge = null;
		
		// Traditionally the chapterData wanted a levelID
		// but thorugh is really a challengeID in disguise
		// Thus to be explicit, we'll convert the passed
		// level data from dictionaty to actual challenge
		// data that is needed.
		List<GameDataChallenge> challenges = level.GetChallenges();
		
		// Compatible challenge
		List<GameDataChallenge> compatibleChallenges = new List<GameDataChallenge>();
		
		// Get the list of challenges that have
		// matching gameplays from the PeriodicChallengeDef
		List<string> periodicChallengeGameplays = m_challengeData.m_ChallengeDef.AllowedGameplayIDs;
		
		// Keeps only the level's challenges whose ID appears in the definition's
		// AllowedGameplayIDs.
		if(periodicChallengeGameplays != null)
		{
			foreach(GameDataChallenge challengeData in challenges)
			{
				// Check to see if the challenge has
				// a gameplay that matches the 
				// periodic gameplay
				if(periodicChallengeGameplays.Contains(challengeData.GetID()))
				{
					compatibleChallenges.Add(challengeData);
				}
			}
		}
		
		if(compatibleChallenges.Count > 0)
		{
			// Get Random
			int randChallenge = UnityEngine.Random.Range(0, compatibleChallenges.Count);
			randChallenge = Mathf.Clamp ( randChallenge,0, compatibleChallenges.Count-1);
			
			challenge = compatibleChallenges[randChallenge];
		}
		else
		{
			// Return Prototype Challenge
			challenge = level.GetChallenges ()[0];
		}
		
		return challenge;
	}

	public enum RankStringType
	{
		Short,
		Long
	}
	
	public static string GetRankString(RankStringType type, PeriodicChallengeContext context, int indexBase1)
	{
		// Builds a text key such as STR_DAILY_RANK_3_SHORT for Singleplayer, rank 3 and Short.
		string id = "STR_";
		switch (context)
		{
			case PeriodicChallengeContext.Multiplayer : id += "MULTIPLAYER_RANK_"; break;
			case PeriodicChallengeContext.Singleplayer : id += "DAILY_RANK_"; break;
		}
		
		// Add IndexBase1 To indicate Rank
		id += indexBase1;
		
		if (type == RankStringType.Short)
		{
			id += "_SHORT";
		}
		
		return GameText.Get(id);
	}

	public DateTime GetNextEndOfDayOfChallenge()
	{
		DateTime tempTime = GetChallengeData().m_ChallengeState.StartDate;
		// Steps whole days from StartDate to the first boundary after device UTC now; a future
		// StartDate is returned as is.
		while( tempTime < PTAntiCheatTime.GetDeviceDateTimeUTC() )
		{
			tempTime = tempTime.AddDays( 1 );
		}
		return tempTime;
	}

	
}
