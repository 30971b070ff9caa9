using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A cycle of daily rewards, one entry per day. Reward indices count days from 1, as the daily
/// rewards manager does; past the end of the list the cycle starts again.
/// </summary>
[Serializable]
public class PTDailyRewardsList
{
	[Serializable]
	public class DailyRewardInfo
	{
		public string RewardID;
		public string VIPRewardID;
		public bool IsSpecial;
	}

	[SerializeField]
	private List<DailyRewardInfo> m_rewards = new List<DailyRewardInfo>();

	public PTDailyRewardsList()
	{
	}

	public PTDailyRewardsList(List<DailyRewardInfo> rewards)
	{
		m_rewards = rewards;
	}

	/// <summary>
	/// The reward for the given day, or null when the list is empty.
	/// </summary>
	public DailyRewardInfo GetTodaysReward(int rewardIndex)
	{
		return GetReward(rewardIndex);
	}

	public string GetTodaysVIPReward(int rewardIndex)
	{
		DailyRewardInfo reward = GetReward(rewardIndex);
		return (reward != null) ? reward.VIPRewardID : null;
	}

	/// <summary>
	/// Up to numberToGet rewards of the days before the given one, oldest first; none before day 1.
	/// </summary>
	public List<DailyRewardInfo> GetPastRewards(int numberToGet, int rewardIndex)
	{
		List<DailyRewardInfo> rewards = new List<DailyRewardInfo>();
		for (int day = Mathf.Max(1, rewardIndex - numberToGet); day < rewardIndex; day++)
		{
			AddReward(rewards, day);
		}
		return rewards;
	}

	/// <summary>
	/// The rewards of the numberToGet days after the given one.
	/// </summary>
	public List<DailyRewardInfo> GetFutureRewards(int numberToGet, int rewardIndex)
	{
		List<DailyRewardInfo> rewards = new List<DailyRewardInfo>();
		for (int day = rewardIndex + 1; day <= rewardIndex + numberToGet; day++)
		{
			AddReward(rewards, day);
		}
		return rewards;
	}

	private void AddReward(List<DailyRewardInfo> rewards, int rewardIndex)
	{
		DailyRewardInfo reward = GetReward(rewardIndex);
		if (reward != null)
		{
			rewards.Add(reward);
		}
	}

	private DailyRewardInfo GetReward(int rewardIndex)
	{
		if (m_rewards == null || m_rewards.Count == 0 || rewardIndex < 1)
		{
			return null;
		}
		return m_rewards[(rewardIndex - 1) % m_rewards.Count];
	}
}
