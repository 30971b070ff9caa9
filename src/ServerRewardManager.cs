using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A management class to control Rewards originating from the LeaderBoard Server Side event.
/// It is a singleton since it must be able to exist on a global level so that UIHomePage can trigger a Reward claim at any point during gameplay, no problem.
/// </summary>
public class ServerRewardManager
{
	/// <summary>
	/// Created on the first GetInstance. Every construction registers Load and Save with GameData.
	/// </summary>
	private static ServerRewardManager m_instance = null;

	#region Members

	/// <summary>
	/// Null until the first push, and replaced wholesale by each server refresh.
	/// </summary>
	private List<GSRewardsData> m_pendingRewardList = null; // this collection is updated from the LeaderBoardManager  
	// handshake boolean flags - enforces the chain of commands between Server Requests and processing their responses.
	private bool m_busyRemovingRewards = false;
	/// <summary>
	/// Set true while a reward dialog is up, and cleared only by
	/// FinishRewardingProcessNextPendingAward.
	/// </summary>
	private bool m_busyAwardingRewards = false;
	private GSRewardsData m_currentPendingRewardBeingCollected = default;
	
	// failsafe for reward removal mechanics and application break / quit
    private string m_unconfirmedPendingRewardClaimedUID = string.Empty;

    #endregion	

	#region Properties

	public bool BusyRemovingRewards
	{
		get 
		{
			return m_busyRemovingRewards;
		}

		set 
		{
			m_busyRemovingRewards = value;
		}
	}

	public bool BusyAwardingRewards
	{
		get 
		{
			return m_busyAwardingRewards;
		}

		set 
		{
			m_busyAwardingRewards = value;
		}
	}

	#endregion

	#region Static Methods

	public static ServerRewardManager GetInstance()
	{
		if (m_instance == null)
		{
			m_instance = new ServerRewardManager();
		}

		return m_instance;
	}
	#endregion

	#region Constructor

	public ServerRewardManager()
	{
		GameData.GetInstance().RegisterSaveGameHandlers(Load, Save);
	}
	#endregion

	#region Save Load

	public void Load(RenleRen kvs)
	{
		// load the uid for any reward that we could have database to confirm claim on
		m_unconfirmedPendingRewardClaimedUID = kvs.GetString("ServerRewards.unconfirmedPendingRewardClaimedUID", String.Empty);
	}

	public void Save(RenleRen kvs)
	{
		// save the uid of any reward the player claimed but that the server had not yet time to confirm to avoid duplication
		kvs.SetString("ServerRewards.unconfirmedPendingRewardClaimedUID", m_unconfirmedPendingRewardClaimedUID);
	}

	#endregion


	#region Request Server Rewards

	/// <summary>
	/// Client request list of pending rewards from server
	/// </summary>
	public void RefreshServerRewards()
	{
		// specify the action to be fired when the request response returns any results
		BackEnd.GetInstance().RequestPendingRewards( OnGSRewardsPendingAvailable );
	}
    
    /// <summary>
    /// Pushes pending rewards that were retrieved from the server to local storage for later consumption
    /// </summary>
    /// <param name="rewardDataList">Pending reward data list</param>
    private void OnGSRewardsPendingAvailable( List<GSRewardsData> rewardDataList )
    {
        // pass results to our stored rewards 
        if (rewardDataList != null && rewardDataList.Count > 0)
        {
            PushPendingRewards(rewardDataList);
        }
    } 
	#endregion

	#region Consume Rewards Methods

	/// <summary>
	/// Pushes a set of new pending rewards unto the local pending reward storage.
	/// </summary>
	/// <param name="pendingRewardListToAdd">Pending reward list to add.</param>
	public void PushPendingRewards(List<GSRewardsData> pendingRewardListToAdd)
	{
        if( m_pendingRewardList == null )
        {
	        m_pendingRewardList = new List<GSRewardsData>();
        }

        // Clearing first makes the list mirror the server's latest answer rather than pile up
        // repeats. Duplicates are dropped using GSRewardsData equality.
        m_pendingRewardList.Clear();

		foreach(GSRewardsData data in pendingRewardListToAdd)
		{
			if (!m_pendingRewardList.Contains(data))
			{
				m_pendingRewardList.Add(data);
			}
		}

		// Only the first periodic-challenge reward in a batch raises the quest event and the
		// analytics record.
		foreach(GSRewardsData rewardsData in pendingRewardListToAdd)
		{
			if(rewardsData.isFromPeriodicChallenge)
			{
				GameData.GetInstance().GetQuestSystem().HandleQuestEvent(EQuestEvent.Complete, QuestTypeComplete.EComplete.PeriodicChallengeTop, rewardsData.PlayerRankTierAchieved);
				// post message to analytics
				Analytics.GetCastedInstance().RecordEvent_ChallengeEnded(rewardsData.RewardSource, rewardsData.RewardTimeStampRef, rewardsData.PlayerRankTierAchieved, rewardsData.PlayerID, rewardsData.PlayerLBRank);
				break;
			}
		}
	}

	/// <summary>
	/// Removes provided reward from local collection of pending rewards.
	/// </summary>
	/// <returns><c>true</c>, if pending reward data was removed, <c>false</c> otherwise.</returns>
	/// <param name="pendingReward">Pending reward data.</param>
	public bool RemovePendingRewardData(GSRewardsData pendingReward)
	{
        if (m_pendingRewardList == null)
            return false;

		if (m_pendingRewardList.Contains(pendingReward))
		{
			return m_pendingRewardList.Remove(pendingReward);
		}

        return false;
	}

	/// <summary>
	/// Removes the reward with the provided UID from local collection of pending rewards.
	/// </summary>
	/// <param name="serverRewardUID">Server reward UID.</param>
	public void RemovePendingRewardData(string serverRewardUID)
	{
        if (m_pendingRewardList.Count > 0)
        {
            // Only the first entry with this UID is removed.
            int rewardToRemoveIndex = m_pendingRewardList.FindIndex(m_pendingRewardListGSRef => m_pendingRewardListGSRef.ServerRewardUID.Equals(serverRewardUID));

            if (rewardToRemoveIndex != -1)
                m_pendingRewardList.RemoveAt(rewardToRemoveIndex);
        }
	}

	/// <summary>
	/// Grabs the pending reward data mathing the specified UID.
	/// </summary>
	/// <returns>The pending reward data if found, false otherwise</returns>
	/// <param name="m_unconfirmedPendingRewardClaimedUID">M unconfirmed pending reward claimed U I.</param>
	/// <param name="pendingReward">Pending reward.</param>
	private bool GetPendingRewardData(string m_unconfirmedPendingRewardClaimedUID, out GSRewardsData pendingReward)
	{
        // The out value is always assigned, and a fresh empty value is returned when nothing is
        // found.
        pendingReward = new GSRewardsData();

        if (m_pendingRewardList == null || m_pendingRewardList.Count == 0)
            return false;

        GSRewardsData foundReward = m_pendingRewardList.Find(m_pendingRewardListGSRef => m_pendingRewardListGSRef.ServerRewardUID.Equals(m_unconfirmedPendingRewardClaimedUID));
        // Find yields the default value when nothing matches, so the UID is checked again before
        // the result is used.
        if (foundReward.ServerRewardUID != null && foundReward.ServerRewardUID.Equals(m_unconfirmedPendingRewardClaimedUID))
        {
            pendingReward = foundReward;
            return true;
        }
        
        return false;
    }

	/// <summary>
	/// Gets the next pending reward data without removing it from the pending collection.
	/// </summary>
	/// <returns><c>true</c>, if pending reward data was retrieved, <c>false</c> otherwise.</returns>
	/// <param name="nextPendingRewardData">Next pending reward data.</param>
	public bool PeekNextPendingRewardData(out GSRewardsData nextPendingRewardData)
	{
        if (m_pendingRewardList == null || m_pendingRewardList.Count == 0)
        {
	        nextPendingRewardData = new GSRewardsData();
	        return false;
        }

		// The first entry stays in the list until FinishRewardingProcessNextPendingAward removes
		// it.
		nextPendingRewardData = m_pendingRewardList[0];

		return true;
	}

	/// <summary>
	/// Gets the pending reward data count.
	/// </summary>
	/// <returns>The pending reward data count.</returns>
	public int GetPendingRewardDataCount()
	{
        if (m_pendingRewardList == null || m_pendingRewardList.Count == 0)
            return 0;

        return m_pendingRewardList.Count;
	}

	/// <summary>
	/// Starts the rewarding sequence for the next pending reward.
	/// </summary>
	public void StartRewardingProcessNextPendingAward()
	{
        // determine if we have to wait for an unconfirmed back to finish removing the reward still remaining in the pending list
        // this is fail safe mechanism to avoid duplicating rewards when the player quits during the rewarding animation or if he fails onlince validation of the award
        GSRewardsData pendingReward;
        GSRewardsData poppedPendingReward;

        // An unconfirmed claim still in the list is retried on the server first, and no dialog
        // opens on this call. Otherwise the marker is cleared, either because there is none or
        // because its reward is already gone, and the next reward is shown.
        if (!string.IsNullOrEmpty(m_unconfirmedPendingRewardClaimedUID) && GetInstance().GetPendingRewardData(m_unconfirmedPendingRewardClaimedUID, out pendingReward))
        {
            TryRemovingPendingRewards(pendingReward);
        }
        else
        {
            // revert back to unzulu storage key 
            FlagCurrentRewardAsConfirmedClaimed();

            // peek at next pending reward so that we can let that data be accessible to the rewarding UI dialog
            if (GetInstance().PeekNextPendingRewardData(out poppedPendingReward))
            {
                m_currentPendingRewardBeingCollected = poppedPendingReward;
                // Stays set until FinishRewardingProcessNextPendingAward.
                BusyAwardingRewards = true; // flag as busy so that the Player cannot claim multiple rewards at once

                UIDialog_ServerRewardsPending rewardsPendingDialog = (UIDialog_ServerRewardsPending)PTUIDialogManager.GetListedDialog("UIDialog_ServerRewardsPending");
                rewardsPendingDialog.SetUp();

                PTUIDialogManager.QueueDialog(rewardsPendingDialog, PTUIDialogManager.BackgroundMode.Blur, 0f);
            }
        }
    }

	/// <summary>
	/// Gets the currently pending reward being collected.
	/// </summary>
	/// <returns>The currently pending reward being collected.</returns>
	public GSRewardsData GetCurrentlyPendingRewardBeingCollected()
	{
		return m_currentPendingRewardBeingCollected;
	}

	/// <summary>
	/// Finishs the rewarding process for the next pending reward.
	/// </summary>
	public void FinishRewardingProcessNextPendingAward()
	{
		// Removes the entry that was peeked in StartRewardingProcessNextPendingAward.
		GetInstance().RemovePendingRewardData(m_currentPendingRewardBeingCollected);
		BusyAwardingRewards = false;
	}

    /// <summary>
    /// Returns list of reward instances that are in the provided GSRewardsData json object
    /// </summary>
    /// <param name="gsRewardsData">Data containing rewardIDs</param>
    /// <param name="seed">seed id</param>
    /// <returns>List of reward instances from GSReward</returns>
    public List<RewardInstance> GetAllRewardInstancesForGSReward(GSRewardsData gsRewardsData, int seed)
    {
		// Each reward ID names a reward set, and every def in that set becomes an instance. All
		// IDs share the same seed.
		List<RewardInstance> returnReward = new List<RewardInstance>(gsRewardsData.RewardIDs.Count);
		for(int i=0; i < gsRewardsData.RewardIDs.Count; i++)
		{
            string rewardID = gsRewardsData.RewardIDs[i];
            List<RewardInstance> rewardList = GetRewardInstanceForRewardID(rewardID, seed);
            returnReward.AddRange(rewardList);
        }
		return returnReward;
	}

            /// <summary>
    /// Returns a RewardInstance object that was created with the provided rewardID
    /// </summary>
    /// <param name="rewardID">rewardID</param>
    /// <param name="seed">seed id</param>
    /// <returns>returns a list of RewardInstance</returns>
    public List<RewardInstance> GetRewardInstanceForRewardID(string rewardID, int seed)
    {
        RewardSystem rewardSystem = GameData.GetInstance().GetRewardSystem();
        // A seed of -1 requests a random seed in [-100000, 100000).
        if (seed == -1) seed = UnityEngine.Random.Range(-100000, 100000);
        
		return rewardSystem.CreateAllRewardInstances(rewardID, seed);
	}

	/// <summary>
	/// If there is a network connection it will message the server to remove the server's reward.
	/// Once the reward has been removed the client will proceed to grant its own local instance of the reward.
	/// This request hand shake logic implies that the player should never get the reward but not have it effectively removed from the database
	/// 
	/// For times when the player does not have a network connection we will issue the client locally the reward.
	/// </summary>
	/// <param name="m_rewardsData">Rewards data.</param>
	public void TryRemovingPendingRewards(GSRewardsData m_rewardsData)
	{
		// Both callbacks clear this flag. On failure the saved UID is kept, so the next
		// StartRewardingProcessNextPendingAward retries the removal.
		BusyRemovingRewards = true;
		BackEnd.GetInstance().TryRemovingPendingRewards(m_rewardsData, OnPendingRewardsSuccessfullyRemovedFromServer, OnPendingRewardsFailedToBeRemovedFromServer);
	}

	/// <summary>
	/// Called when success requesting to remove pending rewards
	/// </summary>
	/// <param name="reason">Reason.</param>
	private void OnPendingRewardsSuccessfullyRemovedFromServer(string reason)
	{
        // The local copy is removed before the marker is cleared, because the removal looks it up
        // by this UID.
        if (!string.IsNullOrEmpty(m_unconfirmedPendingRewardClaimedUID))
        {
            RemovePendingRewardData(m_unconfirmedPendingRewardClaimedUID);
        }

        // revert back to unzulu storage key 
        FlagCurrentRewardAsConfirmedClaimed();

		BusyRemovingRewards = false;
	}

	/// <summary>
	/// Called when pending rewards failed to be removed
	/// </summary>
	/// <param name="reason">Reason.</param>
	private void OnPendingRewardsFailedToBeRemovedFromServer(string reason)
	{
		BusyRemovingRewards = false;
	}

	/// <summary>
	/// Flags the currently claimed reward as locally claimed but not confirmed removed from server.
	/// This is to protect the user from having rewards rewarded and not being removed from the server storage and therefore coming back upon reboot
	/// </summary>
	public void FlagCurrentRewardAsUnconfirmedClaimed()
	{
		// Requires a reward started by StartRewardingProcessNextPendingAward. The UID is then
		// saved with the game until the server confirms removal.
		m_unconfirmedPendingRewardClaimedUID = m_currentPendingRewardBeingCollected.ServerRewardUID;
	}

	/// <summary>
	/// Clears the unconfirmed claimed reward UID.
	/// </summary>
	public void FlagCurrentRewardAsConfirmedClaimed()
	{
		m_unconfirmedPendingRewardClaimedUID = string.Empty;
	}
    #endregion
}
