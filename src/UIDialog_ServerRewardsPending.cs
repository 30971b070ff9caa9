using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the server reward being collected (ServerRewardManager) with its message and rewards.
/// Accepting awards them, asks the server to drop its copy and opens the crates; the salvage
/// screen finishes the collection.
/// </summary>
public class UIDialog_ServerRewardsPending : PTUIDialogBase
{
	[SerializeField]
	private ServerRewardSubDialogPanel m_serverRewardSubDialogPanel;

	private List<RewardInstance> m_rewardInstances = new List<RewardInstance>();

	public void SetUp()
	{
		GSRewardsData rewardsData = ServerRewardManager.GetInstance().GetCurrentlyPendingRewardBeingCollected();
		int seed = rewardsData.GetItemGenerationSeed();
		m_rewardInstances = ServerRewardManager.GetInstance().GetAllRewardInstancesForGSReward(rewardsData, seed);

		string header = string.IsNullOrEmpty(rewardsData.MessageString) ? GameText.Get("STR_GENERIC_REWARD_HEADER") : rewardsData.MessageString;
		m_serverRewardSubDialogPanel.Setup(m_rewardInstances, header, null, null, (uint)seed);
	}

	public void OnPressedAcceptReward()
	{
		ServerRewardManager rewardManager = ServerRewardManager.GetInstance();

		// Marked before awarding, so that a reward handed out here is never handed out again
		// if the server has not yet dropped it.
		rewardManager.FlagCurrentRewardAsUnconfirmedClaimed();
		foreach (RewardInstance reward in m_rewardInstances)
		{
			reward.Award(ItemCrateType.Bonus);
		}
		GameData.GetInstance().RequestSaveGame();
		rewardManager.TryRemovingPendingRewards(rewardManager.GetCurrentlyPendingRewardBeingCollected());

		Close();
		UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen("Home");
	}
}
