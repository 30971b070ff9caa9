/*
 * Holds the result of one daily-reward check: whether the regular and VIP rewards can be claimed,
 * which reward index is current, and how many seconds remain until the next day. Its helper
 * methods pass the stored index to the attached rewards list, so callers never supply it
 * themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class DailyRewardResponse
{
	public bool RegRewardIsAvailable; // what has been loaded for us from the cloud

	public bool VIPRewardIsAvailable;

	/// <summary>
	/// Stays at -1 until whoever builds the response sets it, and that value is then forwarded as
	/// is.
	/// </summary>
	public int IndexOfCurrentReward = -1;

	public int SecondsUntilNextDay = -1;

	public PTDailyRewardsList RewardsList = new PTDailyRewardsList();


	public PTDailyRewardsList.DailyRewardInfo GetTodaysReward()
	{
		return RewardsList.GetTodaysReward(IndexOfCurrentReward);
	}


	public List<PTDailyRewardsList.DailyRewardInfo> GetPastRewards(int numberToGet)
	{
		return RewardsList.GetPastRewards(numberToGet, IndexOfCurrentReward);
	}


	public List<PTDailyRewardsList.DailyRewardInfo> GetFutureRewards(int numberToGet)
	{
		return RewardsList.GetFutureRewards(numberToGet, IndexOfCurrentReward);
	}


	public string GetTodaysVIPRewardID()
	{
		return RewardsList.GetTodaysVIPReward(IndexOfCurrentReward);
	}
}
