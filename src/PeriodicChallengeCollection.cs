/*
 * Holds every periodic challenge by challenge ID and keeps them in step with the back end.
 * RefreshPeriodicChallengesIfNeeded requires login, feature access and valid synced time, and
 * fetches at most once per ten minutes. The reply callback builds a PeriodicChallengeData per
 * entry, refreshes known challenges or creates new ones, loads their saved counters, then notifies
 * subscribers. Counters persist in the save data under keys prefixed by challenge ID, through the
 * Load and Save handlers registered in the constructor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using GameSparks.Core;

public class PeriodicChallengeCollection
{
	protected static DateTime s_defaultDate = new DateTime(1970, 1, 1);
	public delegate void OnPeriodicChallengesRefreshed();
	/// <summary>
	/// Multicast delegate; SubscribeToPCRefreshed and UnSubscribeFromPCRefreshed add and remove
	/// handlers.
	/// </summary>
	private OnPeriodicChallengesRefreshed m_periodicChallengesHaveBeenRefreshed;

	/// <summary>
	/// Null until the first back-end reply arrives, so every reader checks for null.
	/// </summary>
	public Dictionary<string, GameDataPeriodicChallengeBase> m_periodicChallengesDict;

	private DateTime m_nextChallengeCollectionLastRefreshTime = new DateTime(1970, 1, 1);

	public PeriodicChallengeCollection()
	{
		// At construction the dictionary is still null, so a game-wide Load restores nothing; each
		// challenge is loaded individually when it first arrives.
		GameData.GetInstance().RegisterSaveGameHandlers(Load,Save);
	}

	public void RefreshPeriodicChallengesIfNeeded()
	{
		if( GSManager.IsInstantiated() )
		{
			// Either the daily or the multiplayer feature being unlocked is enough to fetch.
			bool access = GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.DailyChallenge ) || GameData.GetInstance().IsFeatureUnlocked( GameData.FeatureAccess.Multiplayer );
			bool isLoggedIn = GSManager.GetInstance().IsLoggedIn();

			if( access && isLoggedIn )
			{
				if( BackEnd.GetInstance().IsSyncedTimeValid() )
				{
					DateTime now = BackEnd.GetInstance().GetCurrentSyncedUTCTime();
					if( now > m_nextChallengeCollectionLastRefreshTime )
					{
						// The next allowed time is set before the request, so a failing request is
						// not retried for ten minutes.
						m_nextChallengeCollectionLastRefreshTime = now + new TimeSpan( 0, 10, 0 ); // Attempt to avoid spamming getall calls due to error
						RefreshWithAllAvailablePeriodicChallenges();
					}
				}
			}
		}
	}

	public void RefreshWithAllAvailablePeriodicChallenges()
	{
		BackEnd.GetInstance().GetAllAvailablePeriodicChallenges( OnAllAvailablePeriodicChallengesReceived );
	}

	public List<GameDataPeriodicChallengeBase> GetChallengeList()
	{
		List<GameDataPeriodicChallengeBase> retChallenges = new List<GameDataPeriodicChallengeBase>();
		if( m_periodicChallengesDict != null )
		{
			foreach( KeyValuePair<string, GameDataPeriodicChallengeBase> entry in m_periodicChallengesDict )
			{
				retChallenges.Add( entry.Value );
			}
		}
		return retChallenges;
	}

	public GameDataPeriodicChallengeBase GetChallengeByID(string challengeID)
	{
		if( m_periodicChallengesDict == null || !m_periodicChallengesDict.ContainsKey( challengeID ) )
		{
			return null;
		}
		return m_periodicChallengesDict[ challengeID ];
	}

    // Since we're storing information for multiple PCs now, we'll want to individually save/load each time we refresh
	private void OnAllAvailablePeriodicChallengesReceived(List<GSData> availablePCDataObj)
	{
		// Challenges the back end no longer returns stay in the dictionary; only returned ones are
		// refreshed or added.
		if( m_periodicChallengesDict == null )
		{
			m_periodicChallengesDict = new Dictionary<string, GameDataPeriodicChallengeBase>();
		}

		List<PeriodicChallengeData> pcDataList = new List<PeriodicChallengeData>();
		foreach( GSData availablePCDataData in availablePCDataObj )
		{
			PeriodicChallengeData periodicChallengeData = new PeriodicChallengeData();
			periodicChallengeData.Init(availablePCDataData);
			pcDataList.Add(periodicChallengeData);
		}

		foreach( PeriodicChallengeData periodicChallengeData in pcDataList )
		{
			if( m_periodicChallengesDict.ContainsKey( periodicChallengeData.m_challengeID ) )
			{
				// An existing challenge keeps its in-memory counters, so its refresh compares
				// against the index recorded on the previous refresh.
				m_periodicChallengesDict[ periodicChallengeData.m_challengeID ].RefreshPeriodicChallengeData( periodicChallengeData );
				m_periodicChallengesDict[ periodicChallengeData.m_challengeID ].RemoveOldEntriesFromRecentlyEnteredEvents();
			}
			else
			{
				GameDataPeriodicChallengeBase newGameDataPeriodicChallenge = new GameDataPeriodicChallengeBase();
				newGameDataPeriodicChallenge.Init( periodicChallengeData );
				m_periodicChallengesDict.Add( periodicChallengeData.m_challengeID, newGameDataPeriodicChallenge );

				// Saved counters must load before the refresh so the saved
				// LastChallengeIndexAvailable and NextTimeResetCosts decide whether to reset. Only
				// this challenge's keys are read.
				Load((RenleRen)GameData.GetInstance().GetSaveData(), periodicChallengeData.m_challengeID);
				newGameDataPeriodicChallenge.RefreshPeriodicChallengeData( periodicChallengeData );
				m_periodicChallengesDict[ periodicChallengeData.m_challengeID ].RemoveOldEntriesFromRecentlyEnteredEvents();
			}
		}

		if( m_periodicChallengesHaveBeenRefreshed != null )
		{
			// Subscribers run once, after every returned challenge has been processed.
			m_periodicChallengesHaveBeenRefreshed();
		}
	}

	public GameDataPeriodicChallengeBase GetPCByID(string pCID)
	{
		if( m_periodicChallengesDict != null && m_periodicChallengesDict.ContainsKey( pCID ) )
		{
			return m_periodicChallengesDict[pCID];
		}
		return null;
	}

    public void SubscribeToPCRefreshed(OnPeriodicChallengesRefreshed pcRefreshedDel)
    {
        m_periodicChallengesHaveBeenRefreshed += pcRefreshedDel;
    }

    public void UnSubscribeFromPCRefreshed(OnPeriodicChallengesRefreshed pcRefreshedDel)
    {
        m_periodicChallengesHaveBeenRefreshed -= pcRefreshedDel;
    }

	public int ChallengeCount()
	{
		if( m_periodicChallengesDict == null )
		{
			return 0;
		}
		return m_periodicChallengesDict.Count;
	}

	public TimeSpan GetLowestTimeRemainingOnAPeriodicChallenge()
	{
		if( m_periodicChallengesDict != null )
		{
			// An empty dictionary returns TimeSpan.MaxValue, since no entry lowers it.
			TimeSpan lowestTimeRemaining = TimeSpan.MaxValue;
			foreach( KeyValuePair<string, GameDataPeriodicChallengeBase> entry in m_periodicChallengesDict )
			{
				TimeSpan timeLeft = entry.Value.TimeRemaining;
				if( timeLeft < lowestTimeRemaining )
				{
					lowestTimeRemaining = timeLeft;
				}
			}
			return lowestTimeRemaining;
		}
		// When no reply has arrived yet, a fixed 13 minutes 37 seconds is returned.
		return new TimeSpan( 0, 13, 37 );
	}

	public int GetNumAvailableUnplayedEvents()
	{
		int num = 0;
		if( m_periodicChallengesDict != null )
		{
			foreach( KeyValuePair<string, GameDataPeriodicChallengeBase> entry in m_periodicChallengesDict )
			{
				GameDataPeriodicChallengeBase periodicChallenge = entry.Value;
				// Counts only challenges with no attempts this event that are enterable, whose
				// requirements the player meets, and that would not show the level warning.
				if( 0 == periodicChallenge.AttemptCount && periodicChallenge.IsChallengeEnterable() && periodicChallenge.DoesPlayerMeetRequirements() && !periodicChallenge.ShouldWarnPlayerAboutLevel() )
				{
					num ++;
				}
			}
		}
		return num;
	}
	
	public void ResetRanksOnAccountChange()
	{
		if( m_periodicChallengesDict != null )
		{
			foreach( KeyValuePair<string, GameDataPeriodicChallengeBase> entry in m_periodicChallengesDict )
			{
				var challenge = entry.Value;
				challenge.ResetRanksOnAccountChange();
			}
		}
	}

	private void Load(RenleRen kvs)
	{
        this.Load(kvs, null);
	}

    /// <summary>
    /// A null challengeId loads every challenge. Missing keys fall back to 0, or to
    /// DateTime.MinValue for the reset time.
    /// </summary>
    private void Load(RenleRen kvs, string challengeId)
    {
        if (m_periodicChallengesDict != null)
        {
            foreach (KeyValuePair<string, GameDataPeriodicChallengeBase> entry in m_periodicChallengesDict)
            {
                if (challengeId == null || entry.Value.GetChallengeID() == challengeId)
                {
                    entry.Value.LastChallengeIndexAvailable = kvs.GetInt(entry.Value.GetChallengeID() + ".LastIndexAvailable", 0);
                    entry.Value.AttemptCount = kvs.GetInt(entry.Value.GetChallengeID() + ".AttemptCount", 0);
                    entry.Value.NextTimeResetCosts = kvs.GetDateTime(entry.Value.GetChallengeID() + ".NextTimeResetCosts", DateTime.MinValue);
                    entry.Value.HardCurrencyAttemptCount = kvs.GetInt(entry.Value.GetChallengeID() + ".HardAttemptCount", 0);
                    entry.Value.AdvertAttemptCount = kvs.GetInt(entry.Value.GetChallengeID() + ".AdvertAttemptCount", 0);
                    entry.Value.RecentlyEnteredEvents = kvs.GetStringList(entry.Value.GetChallengeID() + ".RecentlyEntered");
                }
            }
        }
    }

	/// <summary>
	/// Writes six keys per challenge whose names must match those in Load, or saved counters will
	/// not be found.
	/// </summary>
	private void Save(RenleRen kvs)
	{
		if( m_periodicChallengesDict != null )
		{
			foreach( KeyValuePair<string, GameDataPeriodicChallengeBase> entry in m_periodicChallengesDict )
			{
				var challenge = entry.Value;
				kvs.SetInt(challenge.GetChallengeID() + ".LastIndexAvailable", challenge.LastChallengeIndexAvailable);
				kvs.SetInt(challenge.GetChallengeID() + ".AttemptCount", challenge.AttemptCount);
				kvs.SetDateTime(challenge.GetChallengeID() + ".NextTimeResetCosts", challenge.NextTimeResetCosts);
				kvs.SetInt(challenge.GetChallengeID() + ".HardAttemptCount", challenge.HardCurrencyAttemptCount);
				kvs.SetInt(challenge.GetChallengeID() + ".AdvertAttemptCount", challenge.AdvertAttemptCount);
				kvs.SetStringList(challenge.GetChallengeID() + ".RecentlyEntered", challenge.RecentlyEnteredEvents);
			}
		}
	}

   
}
