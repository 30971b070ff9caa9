/*
 * Keeps the player's multiplayer state for the current periodic challenge: the opponent list,
 * match start and stop reporting, rank point results, valour crate data, match history, daily
 * video ad rescan limits and seasonal collectable tokens. The constructor registers Load and Save
 * with GameData, so saved opponent IDs, difficulties and counters can be restored before a
 * challenge is known. SetMultiplayerPeriodicChallenge then sets the challenge, adds the token
 * listener once and asks the backend to refresh each piece. Opponent data goes out through
 * FetchOpponentList and comes back through OnOpponentListReceived, where it is validated and
 * sorted before the stored callback gets it. A reported win swaps the beaten opponent's ID for a
 * placeholder and asks for a partial refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class GameDataMultiplayer 
{
	/// <summary>
	/// Placeholder that ReportMatchWin writes into the beaten opponent's slot, so it travels in the
	/// ID list sent with the next partial fetch.
	/// </summary>
	private const string		k_beatenPlayerID								= "NeedNewOpponent";
	/// <summary>
	/// FetchOpponentList forces a full rescan whenever the known ID list does not hold exactly this
	/// many entries.
	/// </summary>
	private const int			k_amountOfOpponentsNeeded						= 3;
	/// <summary>
	/// Cap for the valour crate retry delay; once the delay reaches it, SetupValourCrateData stops
	/// retrying.
	/// </summary>
	private const float			k_maxDelayToRetryRefreshValourChest				= 20.0f;
	public const string			k_collectionCampaignDialogName 					= "UIDialog_CollectionEvent_ChaosKnight";
	public const string 		k_unlockedLiveryName 							= "premiumlivery_44";

	/// <summary>
	/// Set by Initialise, so the token listener is added at most once per instance.
	/// </summary>
	private bool				m_initialised;
	private GameDataPeriodicChallengeBase	m_MPperiodicChallenge			= null;
	private List<MultiplayerOpponentData>	m_currentOpponentList;

	/// <summary>
	/// Parallel to m_savedDifficultyList: IDs and lowercase difficulties restored by Load and used
	/// when no live opponent list exists yet.
	/// </summary>
	private List<string>		m_currentOpponentIDList;
	private List<string>		m_savedDifficultyList;
	/// <summary>
	/// Player level when the list was last fully rescanned, checked by
	/// RegenOpponentListIfLevelTooDifferent.
	/// </summary>
	private int 				m_levelLastFullRescan;

    // Seasonal MP Collectables
    private const int           k_totalAmountOfMPChaosTokensPlayerMustCollect   = 15;
    private const string        k_collectabletokenName                          = "ChaosKnight";
    /// <summary>
    /// Read from the challenge definition; it also forms the campaign reference, so it must be set
    /// before CollectionCampaignRef is used.
    /// </summary>
    private string              m_collectablesType;
    private int                 m_collectablesTotalThisSeason                   = 0;
	private PTCollectableCampaign m_collectableCampaign                         = null;
    private int 				m_collectablesCollectedThisSeason				= 0;

	/// <summary>
	/// Only the latest caller's callback is kept; a second fetch before the reply replaces the
	/// first.
	/// </summary>
	private Action<List<MultiplayerOpponentData>>	m_onOpponentListReceivedCallback;
	private MultiplayerOpponentData	m_selectedOpponent								= null;
	/// <summary>
	/// True from StopMultiplayerMatch until OnNewPlayerRankDataAvailable runs.
	/// </summary>
	private bool 					m_waitingForRankPointChange						= false;
	private MultiplayerRankPointsChangeData	m_latestRankPointChanges				= null;
	private ValourCrateData			m_ValourCrates									= null;
	private bool					m_needToResetValourCrate						= false;

	private List<MultiplayerMatchLog> m_matchHistory								= null;

	private string					m_lastRankPointCustomError						= null;
	private string					m_lastBeatenPlayerID							= string.Empty;

	private int 					m_maxAmountOfVideoAdRescansPerDay				= 0;
	private int						m_amountOfVideoAdRescansDoneInCurrentDay		= 0;
	/// <summary>
	/// MinValue is earlier than any device time, so the first ResetVideoAdBasedRescanIfNeeded
	/// always resets the counter.
	/// </summary>
	private DateTime				m_EndOfDayForCurrentVideoAdRescans				= DateTime.MinValue;

	private bool					m_valorIAPSaleWasGenerated						= false;
	private bool					m_opponentListIsValid							= false;

	/// <summary>
	/// Seconds before the next valour crate retry; reset to 1 by RefreshValourCrateData and
	/// multiplied by 1.5 on each empty reply.
	/// </summary>
	private float					m_delayValourChestFetching						= 1.0f;

    /// <summary>
    /// Challenge index the current list was fetched for; a mismatch with the live challenge
    /// triggers a full rescan.
    /// </summary>
    private int                 	m_savedChallengeIndexForOpponentList			= -1;

	private bool					m_lastMatchResultWin							= false;

	public GameDataMultiplayer()
	{
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}
    #region PUBLIC METHODS
		public static void ShowMultiplayerCollectionCampaignDialog(string campaignReference)
		{
			// The listed dialog is cast to the collection campaign type, so the name must refer to
			// a dialog of that type.
			UIDialog_CollectionCampaign dialog = (UIDialog_CollectionCampaign)PTUIDialogManager.GetListedDialog(k_collectionCampaignDialogName);
			dialog.SetupAndQueueDialog(campaignReference, k_unlockedLiveryName);
		}

        private string CollectionCampaignRef
        {
            // A type of "Token" gives the reference "MP_Token", used as the key for every campaign
            // lookup, creation and deletion.
            get { return "MP_" + m_collectablesType; }
        }

        public int TokensCollectedThisSeason
        {
            get { return m_collectablesCollectedThisSeason; }
        }

        public int TokensTotalThisSeason
        {
            get { return m_collectablesTotalThisSeason; }
        }

        public bool HasCollectables
        {
        	get { return !string.IsNullOrEmpty(m_collectablesType) && m_collectablesTotalThisSeason > 0; }
        }

		public bool HasActiveCollectableCampaign
		{
			get { return m_collectableCampaign != null && !m_collectableCampaign.IsComplete; }
		}

        public int TokensRemainingThisSeason
        {
            // Clamped at zero so a batch that overshoots the total cannot report a negative
            // remainder.
            get { return Mathf.Max(0, m_collectablesTotalThisSeason - m_collectablesCollectedThisSeason); }
        }

        public string CollectionEventName
        {
            // ToUpper is called on m_collectablesType, so it must be non-null here.
            get { return "<" + m_collectablesType.ToUpper() + ">"; }
        }

        public string TokenReference
        {
        	get { return m_collectablesType; }
        }

        public PTCollectableCampaign CurrentCollectableCampaign
        {
        	get { return m_collectableCampaign; }
        }

        public void OnCollectableTokenCollected(string tokenReference, int count)
        {
            // Counts only tokens of the current type while at least one remains, and adds the
            // whole count: with total 15, 14 collected and a count of 3, the total becomes 17 and
            // the remainder clamps to 0.
            if (tokenReference == m_collectablesType && TokensRemainingThisSeason >= 1)
            {
                m_collectablesCollectedThisSeason += count;
            }
            else
            {
            }
        }

        public void OnStartNewMultiplayerEvent()
        {
            // Resets only the season count; the season total and the campaign object stay as they
            // are.
            m_collectablesCollectedThisSeason = 0;
        }

        public void DEV_ResetPerSeasonCollection()
        {
            OnStartNewMultiplayerEvent();
            RefreshCollectableTokens();
        }

        public void DEV_ResetEntireCollectionEvent()
        {
            // Deletes and recreates the campaign with the fixed token name and goal, then resets
            // the season count and rereads the challenge definition.
            PTCollectablesManager.Instance.DeleteCampaign(CollectionCampaignRef);
            m_collectableCampaign = PTCollectablesManager.Instance.CreateCampaign(CollectionCampaignRef, k_collectabletokenName, k_totalAmountOfMPChaosTokensPlayerMustCollect);
            DEV_ResetPerSeasonCollection();
            RefreshCollectableTokens();
        }

        public void Load(RenleRen kvs)
		{
			// Restores saved fields with their defaults; the closing call has no effect while
			// m_MPperiodicChallenge is still null.
			m_needToResetValourCrate						= kvs.GetBool("Multiplayer.FlagNeedToResetValourCrate", false);
			m_currentOpponentIDList							= kvs.GetStringList("Multiplayer.OpponentListIDs");
			m_savedDifficultyList							= kvs.GetStringList("Multiplayer.OpponentDifficultyList");
			m_savedChallengeIndexForOpponentList			= kvs.GetInt("Multiplayer.ChallengeIndexForOpponentList", -1);
			m_levelLastFullRescan							= kvs.GetInt("Multiplayer.LevelLastRescan", 1); // m_levelLastFullRescan default value should be the player's level
			m_amountOfVideoAdRescansDoneInCurrentDay		= kvs.GetInt("Multiplayer.AmountOfVideoAdRescansDoneInCurrentDay", 0);
			m_EndOfDayForCurrentVideoAdRescans				= kvs.GetDateTime("Multiplayer.EndOfDayForCurrentVideoAdRescans", DateTime.MinValue);
			m_valorIAPSaleWasGenerated						= kvs.GetBool("Multiplayer.ValorIAPSaleGenerated", false);
			
			m_collectablesCollectedThisSeason               = kvs.GetInt("Multiplayer.TokensCollected", 0);
			m_collectablesTotalThisSeason                   = kvs.GetInt("Multiplayer.TokensTotal", 0);

			RegenOpponentListIfNewChallengeIndex(m_savedChallengeIndexForOpponentList);
		}

		public void Save(RenleRen kvs)
		{
			kvs.SetBool("Multiplayer.FlagNeedToResetValourCrate", m_needToResetValourCrate);
			kvs.SetInt("Multiplayer.LevelLastRescan", m_levelLastFullRescan);
			
			kvs.SetInt("Multiplayer.AmountOfVideoAdRescansDoneInCurrentDay", m_amountOfVideoAdRescansDoneInCurrentDay);
			kvs.SetDateTime("Multiplayer.EndOfDayForCurrentVideoAdRescans", m_EndOfDayForCurrentVideoAdRescans);
			kvs.SetBool("Multiplayer.ValorIAPSaleGenerated", m_valorIAPSaleWasGenerated);
			
			kvs.SetInt("Multiplayer.TokensCollected", m_collectablesCollectedThisSeason);
			kvs.SetInt("Multiplayer.TokensTotal", m_collectablesTotalThisSeason);

			// Opponent keys are written only when a challenge is set and the live list is
			// non-empty; otherwise this call does not write them.
			if (m_MPperiodicChallenge != null && m_currentOpponentList != null && m_currentOpponentList.Count > 0)
			{
				// Rebuilds the cached ID and difficulty lists from the live list so the saved
				// lists match it.
				m_currentOpponentIDList	= GetOpponentIDList(m_currentOpponentList);
				m_savedDifficultyList = GetOpponentDifficultyList(m_currentOpponentList);
				kvs.SetStringList("Multiplayer.OpponentListIDs", m_currentOpponentIDList);
				kvs.SetStringList("Multiplayer.OpponentDifficultyList", m_savedDifficultyList);
				kvs.SetInt("Multiplayer.ChallengeIndexForOpponentList", m_MPperiodicChallenge.ChallengeIndex);
			}		
		}

		public void SetMultiplayerPeriodicChallenge(GameDataPeriodicChallengeBase pc)
		{
			if (!m_initialised)
			{
				Initialise();
			}
			
			m_MPperiodicChallenge			= pc;
			// Dereferences pc directly, so it must not be null.
			m_maxAmountOfVideoAdRescansPerDay = m_MPperiodicChallenge.MaxVideoAdsRescansPerDay;

			// On a new challenge index this clears and refetches the list and records the new
			// index.
			RegenOpponentListIfNewChallengeIndex(m_savedChallengeIndexForOpponentList);

			// The order matters: the rescan window needs the challenge's end of day, and the
			// valour crate seed and collectables read the challenge set above.
			ResetVideoAdBasedRescanIfNeeded();
			RefreshValourCrateData();
			RefreshBatteLog();
			RegenOpponentListIfLevelTooDifferent();
            RefreshCollectableTokens();
		}

		// Fetch new opponents if MP challenge index has changed since last opponent fetch 
		// Clean saved opponent data
		private void RegenOpponentListIfNewChallengeIndex(int savedChallengeIndexForOpponentList)
		{	
			if (m_MPperiodicChallenge != null && m_MPperiodicChallenge.ChallengeIndex != savedChallengeIndexForOpponentList)
			{
				FetchOpponentList(OnOpponentFetched, true, false);
				m_savedChallengeIndexForOpponentList = m_MPperiodicChallenge.ChallengeIndex;
			}
		}
	#endregion

    #region INTERNAL METHODS

		private void Initialise()
		{
			PTCollectablesManager.Instance.AddTokenCollectListener(OnCollectableTokenCollected);
			m_initialised = true;
		}

		// Periodically rescan list if the difference between his level and the level for which we have an opponent list is too big
		public void RegenOpponentListIfLevelTooDifferent()
		{
			int playerLevel = GameData.GetInstance().GetPlayerData().GetCurrentLevel();
			
			// With a last rescan at level 10 and a maximum difference of 5, a full rescan happens
			// from level 15 upward, or whenever the player's level drops below 10.
			if ( m_levelLastFullRescan + CoreValues.Get().MultiplayerValues.MaxLevelDiffSinceLastFullRescan <= playerLevel ||
				m_levelLastFullRescan > playerLevel )
			{
				FetchOpponentList(OnOpponentFetched, true, false);
			}
		}

		public bool IsEventActive()
		{
			if(m_MPperiodicChallenge == null)
			{
				// Looks the challenge up by the "Multiplayer" ID when none has been set yet, and
				// keeps the result.
				m_MPperiodicChallenge = GameData.GetInstance().GetPeriodicChallengeCollection().GetChallengeByID("Multiplayer");	
			}
			
			if(m_MPperiodicChallenge != null)
			{				
				return m_MPperiodicChallenge.IsChallengeEnterable();
			}
		
			return false;
		}
		
		public GameDataPeriodicChallengeBase GetMultiplayerPeriodicChallenge()
		{
			return m_MPperiodicChallenge;
		}

		private void UpdateOpponentList(List<MultiplayerOpponentData> opponents)
		{
			// The whole list is dropped if it is null or if any single opponent is invalid.
			if ( !CheckValidityOfOpponentsAndReportInvalidOnesIfNeeded(opponents) )
			{
				m_currentOpponentList = null;
				m_opponentListIsValid = false;
				return ;

			}
			// Sorted in place, so the stored list is the same object the backend returned.
			m_currentOpponentList = OrderOpponentListByDifficulty(opponents);
			m_opponentListIsValid = true;
		}

		private bool HasValidOpponentList()
		{
			return m_opponentListIsValid;
		}

		public bool HasPeriodicChallengeData()
		{
			return null != GetMultiplayerPeriodicChallenge();
		}

		private List<MultiplayerOpponentData> OrderOpponentListByDifficulty(List<MultiplayerOpponentData> opponents)
		{		
			IComparer<MultiplayerOpponentData>	comparer = new MultiplayerOpponentDifficultyComparer();
			if ( opponents != null )
			{
				// Sorts in place with the difficulty comparer; a null list passes through
				// unchanged.
				opponents.Sort( comparer );
			}
			
			return opponents;
		}
		
		private List<MultiplayerOpponentData> GetOpponents()
		{
			return m_currentOpponentList;
		}

        /// <param name="clearExistingList">Should be set to true if opponent are too far away in difficulty with the player, or if there is no list for current MP event or</param>
        /// <param name="partialListRefresh">Should be set to true by default unless we have some reason to suspect the opponent has changed his knight data since we last saw him</param>
		public void FetchOpponentList(Action<List<MultiplayerOpponentData>> onOpponentListReceived, bool clearExistingList = false, bool partialListRefresh = false)
		{
			List<string>	opponentIDList = null;
			List<string>	difficultyList = null;
			
			GameDataPlayer	player = GameData.GetInstance().GetPlayerData();

			if ( m_currentOpponentList != null )
			{
				// Refreshes the cached IDs from the live list, which may already contain the
				// beaten-player placeholder.
				m_currentOpponentIDList = GetOpponentIDList(m_currentOpponentList);
			}
			
			// With, for example, only 2 known IDs instead of 3, a partial refresh is turned into a
			// full one.
			if ( m_currentOpponentIDList.Count != k_amountOfOpponentsNeeded)
			{
				clearExistingList = true;
			}
			
			if ( clearExistingList )
			{
				if ( m_currentOpponentList != null )
				{
					m_currentOpponentList.Clear();
				}
				
				// A full rescan records the current level and sends no IDs or difficulties, so
				// both stay null in the request.
				m_levelLastFullRescan = player.GetCurrentLevel();
			}
			else
			{
				// Without a clear, the current IDs and difficulties are sent so the backend can
				// keep the existing opponents.
				opponentIDList		= m_currentOpponentIDList;
				
				if ( m_currentOpponentList == null )
				{
					// With no live list, the difficulties restored by Load stand in for it.
					difficultyList	= m_savedDifficultyList;
				}
				else
				{
					difficultyList	= GetOpponentDifficultyList(m_currentOpponentList);
				}
			}
			

			// Download from server if not already there
			if (m_currentOpponentList == null
				|| m_currentOpponentList.Count == 0 
				|| partialListRefresh == true)
			{
				// The callback is stored only when a request goes out; OnOpponentListReceived
				// invokes it.
				m_onOpponentListReceivedCallback = onOpponentListReceived;

				List<string> opponentIDsListForServerRefresh = new List<string>();

				// A partial refresh asks only for the last beaten ID (or none if empty); a full
				// fetch asks for every current ID.
				if (partialListRefresh == true && string.IsNullOrEmpty(m_lastBeatenPlayerID) == false)
				{
					opponentIDsListForServerRefresh.Add(m_lastBeatenPlayerID);
				}
				else if (partialListRefresh == false)
				{
					opponentIDsListForServerRefresh.AddRange(m_currentOpponentIDList);
				}

				BackEnd.GetInstance().RequestMultiplayerOpponentList(OnOpponentListReceived, opponentIDList, difficultyList, player.GetCurrentLevel(), GameData.GetInstance().GetMainKnightState().CalcTotalGearScore(), PTVersionNumber.GetCurrentVersionNumber().ToInt(), opponentIDsListForServerRefresh);
			}
			else
			{
				// A cached non-empty list is handed back synchronously, before FetchOpponentList
				// returns.
				onOpponentListReceived.Invoke(m_currentOpponentList);
			}
		}
	
		private void OnOpponentListReceived(List<MultiplayerOpponentData> opponentDataListReceived)
		{
			UpdateOpponentList(opponentDataListReceived);
			
			// A save is requested only when a callback was stored, and after the callback has seen
			// the new list.
			if ( m_onOpponentListReceivedCallback != null )
			{
				m_onOpponentListReceivedCallback.Invoke(m_currentOpponentList);
				
				GameData.GetInstance().RequestSaveGame();
			}
		}

		private bool CheckValidityOfOpponentsAndReportInvalidOnesIfNeeded(List<MultiplayerOpponentData> opponentDataListReceived)
		{
			List<string> invalidOpponentIDs = new List<string>();
			
			if ( opponentDataListReceived != null )
			{
				foreach ( MultiplayerOpponentData mpOpponent in opponentDataListReceived )
				{	
					// Every invalid opponent is collected, and all are reported in one call, even
					// when the list of invalid IDs is empty.
					if (!mpOpponent.HasValidKnightState())
					{					
						invalidOpponentIDs.Add(mpOpponent.GSPlayerID);
					}
				}
			
				BackEnd.GetInstance().ReportInvalidOpponents(invalidOpponentIDs);
			}
			
			return invalidOpponentIDs.Count == 0 && null != opponentDataListReceived;
		}

		/// <summary>
		/// Callback for internal refetches; it does nothing because UpdateOpponentList has already
		/// stored the list.
		/// </summary>
		private void OnOpponentFetched(List<MultiplayerOpponentData> opponents)
		{
		}
		
		public void SetCurrentOpponent(MultiplayerOpponentData opponent)
		{
			m_selectedOpponent	= opponent;
			
			if ( m_selectedOpponent != null )
			{
				// Stats are recalculated first so the gear score sent to the backend is current.
				GameData.GetInstance().GetPlayerData().RecalcStats();
				
				// Reads the challenge index and leaderboard partition, so a challenge must be set
				// before an opponent is chosen.
				BackEnd.GetInstance().StartMultiplayerMatch(m_selectedOpponent.GSPlayerID, m_selectedOpponent.KnightLevel, m_selectedOpponent.WargearRating, m_selectedOpponent.RankPoints, 
					GameData.GetInstance().GetPlayerData().GetCurrentLevel(), GameData.GetInstance().GetPlayerData().GetGearScore(), PTVersionNumber.GetCurrentVersionNumber().ToInt(), GameData.GetInstance().GetPlayerData().GetKnightName(), m_selectedOpponent.KnightName,
					m_MPperiodicChallenge.ChallengeIndex, m_MPperiodicChallenge.GetLeaderboardPartitionValue());
					
			}
		}
		
		public MultiplayerOpponentData GetCurrentOpponent()
		{
			return m_selectedOpponent;
		}
		
		public void ReportMatchWin()
		{	
			if ( m_selectedOpponent != null )
			{
				m_waitingForRankPointChange			= true;
				
				BackEnd.GetInstance().StopMultiplayerMatch(
					m_selectedOpponent.GSPlayerID,
					true,
					OnNewPlayerRankDataAvailable );
					
				// Stored so the following partial fetch can ask the backend about this opponent.
				m_lastBeatenPlayerID = m_selectedOpponent.GSPlayerID;
				if ( m_currentOpponentList != null )
				{
					// Only the first entry with the beaten ID is replaced by the placeholder.
					for(int i=0; i<m_currentOpponentList.Count; ++i)
					{
						if(m_currentOpponentList[i].GSPlayerID == m_selectedOpponent.GSPlayerID)
						{
							m_currentOpponentList[i].GSPlayerID = k_beatenPlayerID;
							break;
						}
					}

					m_currentOpponentIDList = GetOpponentIDList(m_currentOpponentList);
				}
				else
				{
				}
				
				// The list is non-empty here, but partialListRefresh still sends a request,
				// carrying the IDs with the placeholder plus the beaten ID.
				FetchOpponentList(OnOpponentFetched, false, true);
			}
			else
			{
			}

			// The win is recorded even when no opponent was selected.
			SetLastMatchResult(true);
		}
		
		public void ReportMatchLoss()
		{
			if ( m_selectedOpponent != null )
			{
				// The flag stays set until the backend callback arrives, so
				// GetIsRankPointChangeAvailable reports false meanwhile.
				m_waitingForRankPointChange			= true;
				
				BackEnd.GetInstance().StopMultiplayerMatch(
					m_selectedOpponent.GSPlayerID,
					false,
					OnNewPlayerRankDataAvailable );
			}
			else
			{
			}
		
			SetLastMatchResult(false);
		}
		
		public void SetLastMatchResult(bool success)
		{
			m_lastMatchResultWin = success;
		}
		
		public bool GetLastMatchResult()
		{
			return m_lastMatchResultWin;	
		}
		
		private void OnNewPlayerRankDataAvailable(MultiplayerRankPointsChangeData rankPointChanges, string customError)
		{
			// Stores the result and any custom error together; a later match replaces both.
			m_waitingForRankPointChange		= false;
			m_latestRankPointChanges		= rankPointChanges;
			m_lastRankPointCustomError = customError;
		}
		
		public bool GetIsRankPointChangeAvailable()
		{
			// Also true before any match, since the wait flag starts false.
			return !m_waitingForRankPointChange;
		}
		
		public MultiplayerRankPointsChangeData GetRankPointChange()
		{
			return m_latestRankPointChanges;
		}
		
		public string GetRankPointCustomError()
		{
			return m_lastRankPointCustomError;
		}
		
		private List<string> GetOpponentIDList(List<MultiplayerOpponentData> opponentList)
		{
			List<string>			opponentIDList	= new List<string>();
			
			if ( opponentList != null && opponentList.Count > 0 )
			{
				foreach ( MultiplayerOpponentData opponentData in opponentList )
				{
					opponentIDList.Add(opponentData.GSPlayerID);
				}
			}
			
			return opponentIDList;
		}
		
		public void SetupValourCrateData(ValourCrateData gsValourCrateData)
		{	
			m_ValourCrates	= gsValourCrateData;
			
			if(m_ValourCrates != null && m_MPperiodicChallenge != null) // Patch for shitty crash related to bad order of events
			{ 
				m_ValourCrates.SetSeed(m_MPperiodicChallenge.Seed); 
			}
			
			
			// A null reply schedules another attempt with a longer delay: retries come after 1.5,
			// 2.25, 3.375, about 5.06, 7.59, 11.39 and 17.09 seconds, and the next step reaches
			// the 20 second cap and stops.
			if ( m_ValourCrates == null)
			{	
				m_delayValourChestFetching = Math.Min (m_delayValourChestFetching	* 1.5f, k_maxDelayToRetryRefreshValourChest);
			
				if ( m_delayValourChestFetching >= k_maxDelayToRetryRefreshValourChest )
				{
					return ;
				}
				// The delayed refresh calls SetupValourCrateData again with the new data.
				UIActions.GetInstance().RefreshValourChestDataWithDelay(SetupValourCrateData, m_delayValourChestFetching);
			}
		}
		
		public string GetValourCrateRewardID()
		{
			string		valourMedalProductID	= string.Empty;
				
			if ( IsValourCrateDataAvailable() )
			{	
				valourMedalProductID	= m_ValourCrates.GetRewardID();
			}
			
			return valourMedalProductID;
		}
		
		public int GetValourMedalSeed()
		{
			int		seed	= 0;
				
			if ( IsValourCrateDataAvailable() )
			{	
				seed = m_ValourCrates.GetRewardSeed();
			}
			
			return seed;
		}
		
		public bool IsValourCrateDataAvailable()
		{
			return null != m_ValourCrates;
		}
		
		public void RefreshValourCrateData()
		{
			// Clearing first makes IsValourCrateDataAvailable false until the reply arrives, and
			// the delay restarts at 1 second.
			m_ValourCrates = null;
			m_delayValourChestFetching = 1.0f;
			BackEnd.GetInstance().RequestValourCrateData(SetupValourCrateData);
		}
		
		public void RefreshBatteLog()
		{
			BackEnd.GetInstance().RequestMultiplayerMatchHistory(OnBattleLogReceived);
		}

        public void OnBattleLogReceived(List<MultiplayerMatchLog> matchHistory)
		{	
			m_matchHistory = matchHistory;
		}

        public void RefreshCollectableTokens()
        {
            // Without challenge data the campaign is cleared, while the type and total keep their
            // earlier values.
            if (m_MPperiodicChallenge == null || m_MPperiodicChallenge.GetChallengeData() == null)
            {
                 m_collectableCampaign = null;
                 return;
            }

			PeriodicChallengeDef pcDef = m_MPperiodicChallenge.GetChallengeData().m_ChallengeDef;
			m_collectablesType             = pcDef.CollectablesType;
            m_collectablesTotalThisSeason  = pcDef.CollectablesTotal;
           
           	if (HasCollectables)
           	{
            	// An existing campaign is reused so progress from earlier sessions is kept.
            	if( PTCollectablesManager.Instance.CampaignExists(CollectionCampaignRef) )
	            {
	                m_collectableCampaign = PTCollectablesManager.Instance.GetCollectionCampaign(CollectionCampaignRef);
	            }
	            else
	            {
	                // The campaign goal is the fixed constant, not the season total from the
	                // challenge definition.
	                m_collectableCampaign = PTCollectablesManager.Instance.CreateCampaign(CollectionCampaignRef, k_collectabletokenName, k_totalAmountOfMPChaosTokensPlayerMustCollect);
	            }
	        }
	        else
	        {
	        	m_collectableCampaign = null;
	        }
        }

		// Expects to have been checked with IsValourCrateDataAvailable
		public List<int> GetValourMedalCosts()
		{
			List<int>	costList = null;
				
			if ( IsValourCrateDataAvailable() )
			{	
				costList	= m_ValourCrates.GetCosts();	
			}
			
			return costList;
		}
		
		public void SetFlagNeedToResetValourCrate(bool resetNeeded)
		{
			m_needToResetValourCrate	= resetNeeded;
		}
		
		public bool GetFlagNeedToResetValourCrate()
		{
			return m_needToResetValourCrate;
		}

		public int GetRescanOpponentsCost()
		{
			return m_MPperiodicChallenge.RescanOpponentCost;
		}
		
		public List<MultiplayerMatchLog> GetMatchHistory()
		{
			return	m_matchHistory;
		}
		
		// Rescan video ads limit logic
		
		private void ResetVideoAdBasedRescanIfNeeded()
		{
			// Compares against the device UTC time; once it has passed, the count restarts and the
			// window moves to the challenge's next end of day.
			bool hasMPEventTimedOut	= m_EndOfDayForCurrentVideoAdRescans < PTAntiCheatTime.GetDeviceDateTimeUTC();
			if ( hasMPEventTimedOut )
			{
				m_amountOfVideoAdRescansDoneInCurrentDay = 0;
				m_EndOfDayForCurrentVideoAdRescans = m_MPperiodicChallenge.GetNextEndOfDayOfChallenge();		
			}
		}
		
		public bool IsVideoAdRescanAllowed()
		{
			// The cap is 0 until SetMultiplayerPeriodicChallenge runs, so no rescan is allowed
			// before then.
			return m_amountOfVideoAdRescansDoneInCurrentDay < m_maxAmountOfVideoAdRescansPerDay;
		}

		public void IncreaseAmountOfVideoAdRescansDone()
		{
			// This increment does not check the cap itself.
			m_amountOfVideoAdRescansDoneInCurrentDay++;
		}

		// #Valor IAP SALE HUD METHODS : 
		
		public bool ValorIAPSaleWasPreviouslyGenerated
		{
			get{ return m_valorIAPSaleWasGenerated;	}
			set{ m_valorIAPSaleWasGenerated = value; }
		}
		
		private List<string> GetOpponentDifficultyList(List<MultiplayerOpponentData> m_currentOpponentList)
		{
			List<string>			difficultyList	= new List<string>();
			if ( m_currentOpponentList != null  )
			{
				for ( int i = 0; i < m_currentOpponentList.Count; ++i )
				{
					// Each entry is the Difficulty value's string form in lowercase, in the same
					// order as the opponent list.
					difficultyList.Add(m_currentOpponentList[i].Difficulty.ToString().ToLower()); 
				}
			}
			
			return difficultyList;
		}

	#endregion
	#region ACCESSORS
	#endregion
}

/// <summary>
/// Rank result that the backend hands to OnNewPlayerRankDataAvailable after a match stops.
/// </summary>
public class MultiplayerRankPointsChangeData
{
	public int	Rank							= 0;
	public int	NewRankPoints 					= 0;
	public int	RankPointDifferenceFromOld		= 0;
	public int	ValourMedalsEarnedForMatch 		= 0;
}

/// <summary>
/// One entry of the match history received in OnBattleLogReceived.
/// </summary>
public class MultiplayerMatchLog
{
	public	string 	OpponentID					= string.Empty;
	public	string 	OpponentName				= string.Empty;
	public 	int 	OpponentLevel				= 1;
	public	bool 	MatchVictory 				= false;
	public 	int		RankPointsChange 			= 0;
	public	int		OpponentMPRankPoints		= 0;
	public 	int		opponentGearScore			= 0;
}

public class MultiplayerOpponentDifficultyComparer : IComparer<MultiplayerOpponentData>
{
	public MultiplayerOpponentDifficultyComparer()
	{
	}

	public int Compare (MultiplayerOpponentData o1, MultiplayerOpponentData o2)
	{		
		// Higher RankpointWin sorts first: 30 against 20 returns -1, so o1 comes before o2.
		float	retVal_1	= o1.RankpointWin;
		float	retVal_2	= o2.RankpointWin;
			
	    if(retVal_1 < retVal_2) // biggest first
        {
            return 1;
        }
        else if(retVal_2 < retVal_1)
        {
            return -1;
        }
			
		// Only on equal RankpointWin does the higher WargearRating decide the order.
		retVal_1	= o1.WargearRating;
		retVal_2	= o2.WargearRating;
			
	    if(retVal_1 < retVal_2) // biggest first
        {
            return 1;
        }
        else if(retVal_2 < retVal_1)
        {
            return -1;
        }
		// Fully equal opponents return 0; List.Sort is unstable, so their relative order is not
		// kept.
		return 0;
	}
}
