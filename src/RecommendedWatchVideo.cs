/*
 * Recommended-activity tile that offers free soft currency for watching a rewarded video.
 * OnAboutToShow hides the tile when CheckWantsToBeShown declines; otherwise it builds the reward
 * for the player's level and shows its amount. WatchAdForFreeSoftCurrency pauses the activity
 * holder, logs the start and runs the video. FinishedWatchingAd or ClosedVideoAd then reports the
 * outcome and unpauses the holder. A granted reward is awarded and saved, and the player is
 * offered a dialog that leads to the salvage screen. The shared m_VideoAdSoftCurrencyReward must
 * be built in OnAboutToShow before GetAnalyticsName or FinishedWatchingAd read it.
 */
using System;
using UnityEngine;

public class RecommendedWatchVideo : PTRecommendedActivityBase
{
	/// <summary>
	/// Tags both the start and the finish analytics events, so the two can be matched up.
	/// </summary>
	const string c_AnalyticsLocation = "Recommended_FreeOre";

	[HeaderAttribute("Activity-Specific UI")]
	[SerializeField] DrateLinMeshPro m_TextAction;

	/// <summary>
	/// Built in OnAboutToShow; read again when the video finishes, so the amount shown is the
	/// amount awarded.
	/// </summary>
	RewardInstance m_VideoAdSoftCurrencyReward;

	public RecommendedWatchVideo()
	{
		
	}

	protected override void OnAboutToShow()
	{
		//Prevent Video from showing if we shouldn't be
		if (!CheckWantsToBeShown())
		{
			m_ControlledObject.SetActive(false);
			return;
		}

		//Populate the Video Advertsing Reward
		GameData gameData = GameData.GetInstance();
		GameDataPlayer gdPlayer = gameData.GetPlayerData();

		// Reward is looked up by group and name and sized to the player's current level, so the
		// amount grows as the player levels up.
		m_VideoAdSoftCurrencyReward = gameData.GetRewardSystem().GetRewardInstance("VideoAdvertRewards", "FreeSoftCurrency", gdPlayer.GetCurrentLevel());

		// -1 means no usable amount. It stays -1 unless the data is soft currency with a count
		// above zero. Then the label below is blanked rather than showing a wrong or zero reward.
		int softAmount = -1;
		RewardInstanceData rid = m_VideoAdSoftCurrencyReward.GetInstanceData();
		if (rid != null)
		{
			RewardInstanceDataCurrency rewardCurrData = rid as RewardInstanceDataCurrency;
			if (rewardCurrData != null && rewardCurrData.m_curType == ECurrencyType.Soft && rewardCurrData.m_count > 0)
			{
				softAmount = rewardCurrData.m_count;
			}
		}

		//Update UI
		m_TextAction.text = softAmount != -1 ? System.String.Format(GameText.Get("STR_WATCH_VIDEO_TO_GAIN"), GameText.GetCurrencyString(ECurrencyType.Soft, softAmount)) : System.String.Empty;
	}

	protected override bool CheckWantsToBeShown()
	{
		// Always false, so OnAboutToShow always hides the tile and returns before building the
		// reward.
		return false;
	}

	public override void ActivitySelected()
	{
		m_ActivityHolder.ReEvaluateActivitiesAndTransitionNow();
	}

	public override string GetAnalyticsName()
	{
		RewardInstanceData rid = m_VideoAdSoftCurrencyReward.GetInstanceData();
		if (rid != null)
		{
			RewardInstanceDataCurrency rewardCurrData = rid as RewardInstanceDataCurrency;
			if (rewardCurrData != null)
			{
				// Produces names such as "WatchVideo(50Soft)" for a reward of 50 soft currency.
				return "WatchVideo(" +
					   rewardCurrData.m_count.ToString() +
					   rewardCurrData.m_curType.ToString() +
					   ")";
			}
		}

		return "WatchVideo(ERROR)";
	}

	void WatchAdForFreeSoftCurrency()
	{
		//Hide Self
		if (m_ActivityHolder != null)
		{
			m_ActivityHolder.Pause(true);
		}

		//Let Analytics know we're showing
		Analytics.GetCastedInstance().RecordEvent_AdVideoStarted(c_AnalyticsLocation, String.Empty);

		//Begin the video!
		PTAdvertisingRewardedVideo.DisplayVideoAdvert(FinishedWatchingAd, ClosedVideoAd);
	}

	/// <summary>
	/// isAllowReward decides only whether the reward is granted. The finished event, unpausing and
	/// re-evaluation below run either way.
	/// </summary>
	void FinishedWatchingAd(bool isAllowReward)
	{
		//Award if we pass the check
		if (isAllowReward)
		{
			//Provide the player with the reward!
			GameData gameData = GameData.GetInstance();
			GameDataAdvertising gdAdvertising = gameData.GetAdvertisingData();

			RewardInstanceDataCurrency instData = m_VideoAdSoftCurrencyReward.GetInstanceData() as RewardInstanceDataCurrency;
			// The amount is read before Award so that the dialog and analytics report exactly what
			// was granted.
			int softAmount = instData.m_count;

			m_VideoAdSoftCurrencyReward.Award(ItemCrateType.Bonus);

			//Video watched at this time, start the wait before it can trigger again
			gdAdvertising.SetFreeSoftCurrencyTime();

			UIDialog_AdReward rewardDialog = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");

			PTUIDialogManager.QueueDialog(rewardDialog, PTUIDialogManager.BackgroundMode.Blur);

			rewardDialog.SetMessage(String.Format(GameText.Get("STR_WATCH_VIDEO_COMPLETION_FREEORE"), GameText.GetCurrencyString(ECurrencyType.Soft, softAmount)));
			// Continuing from the reward dialog opens the salvage screen.
			rewardDialog.SetOnContinuePressed(GoToSalvageScreen);

			//Save the game
			gameData.RequestSaveGame();

			//Delta Analytics
			PTDeltaDNAProducts deltaDNAProducts = new PTDeltaDNAProducts();
			deltaDNAProducts.AddVirtualCurrency(AnalyticsHelper.CreateVirtualCurrency(ECurrencyType.Soft, softAmount));
			// Logged as a purchase costing 0 hard currency, so the analytics transaction records
			// the gained soft currency with no spend.
			PTDeltaDNATransaction trans = AnalyticsHelper.CreatePurchaseTransaction("Supersonic Ad", "supersonic_free_ore", ECurrencyType.Hard, 0, deltaDNAProducts);
			Analytics.GetCastedInstance().RecordEvent_Transaction(trans);
		}

		//Increment Analytics
		Analytics.GetCastedInstance().RecordEvent_AdVideoFinished(c_AnalyticsLocation, isAllowReward, String.Empty);

		//Show Self and transition now!
		if (m_ActivityHolder != null)
		{
			m_ActivityHolder.Pause(false);
			// Re-evaluates and then switches at once, so the tile moves on immediately after the
			// video.
			m_ActivityHolder.ReEvaluateActivitiesAndTransitionNow();
			m_ActivityHolder.ChangeActivityImmediately();
		}
	}

	/// <summary>
	/// Called when the video closes. It reports a not-finished event only if the stats tracker does
	/// not already show the video as finished.
	/// </summary>
	void ClosedVideoAd()
	{
		//Increment Analytics if we're skipping
		if (!Analytics.GetCastedInstance().GetStatsTracker().IsVideoAdvertFinished())
		{
			Analytics.GetCastedInstance().RecordEvent_AdVideoFinished(c_AnalyticsLocation, false, String.Empty);
		}

		//Show Self
		if (m_ActivityHolder != null)
		{
			m_ActivityHolder.Pause(false);
		}
	}

	void GoToSalvageScreen()
	{
		UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, null,null);
	}
}
