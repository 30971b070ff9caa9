/*
 * Singleton that connects the offerwall callbacks from PTAdvertisingOfferwall to the game data.
 * Rewards reported by the offerwall are banked as pending gold and saved. RewardPendingGold later
 * pays that gold out, shows a dialog and records analytics. Closing the offerwall queues a warning
 * dialog and, after 30 seconds of unscaled time, requests credits again.
 */
using System;
using System.Collections;
using UnityEngine;

public class OfferwallProvider : MonoBehaviour
{
    private static OfferwallProvider s_instance = null;

    [NonSerialized]
    private IEnumerator delayedRequestCreditsCoroutine = null;

	/// <summary>
	/// Awake runs inside AddComponent, so a lazily created instance also registers the callbacks
	/// and persists across scenes.
	/// </summary>
	public static OfferwallProvider GetInstance() 
	{ 
		if (s_instance == null) 
		{ 
			GameObject go = new GameObject("[OfferwallProvider]"); 
			s_instance = go.AddComponent<OfferwallProvider>(); 
			DontDestroyOnLoad(go); 
		} 
		return s_instance; 
	}

    /// <summary>
    /// The first instance keeps itself and registers the callbacks. Any later copy destroys its
    /// whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (s_instance == null)
        {
            DontDestroyOnLoad(this.gameObject);

            s_instance = this;
            PTAdvertisingOfferwall.SetProviderDelegates(ReceivedOfferwallResult, ClosedOfferwall);
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Only positive counts do anything. The gold is added to pending gold rather than awarded
    /// here, then the success count goes up, analytics get the updated visit and success totals,
    /// and a save is requested.
    /// </summary>
    private void ReceivedOfferwallResult( int rewardCount)
    {
        print("Offerwall FinishedOfferwallReward " + rewardCount);

        if (rewardCount > 0)
        {
            GameData data = GameData.GetInstance();
            GameDataPlayer playerData = data.GetPlayerData();
            GameDataAdvertising advData = data.GetAdvertisingData();

            playerData.IncrementOfferwallPendingGold(rewardCount);
            advData.IncrementOfferwallSuccessCount();

            int visits = advData.GetOfferwallVisitsCount();
            int success = advData.GetOfferwallSuccessCount();
            Analytics.GetCastedInstance().RecordEvent_OfferwallState(Analytics.EOfferwallType.Reward, string.Empty, rewardCount, visits, success);

            data.RequestSaveGame();
        }
    }

    /// <summary>
    /// Any earlier delayed request is stopped before a new one starts.
    /// </summary>
    void ClosedOfferwall()
    {
        PTUIDialogDefinition dialogDef = PTUIDialogManager.GetListedDialogDef("DialogDef_OfferwallWarning");
        PTUIDialogManager.QueueDialog(dialogDef, PTUIDialogManager.BackgroundMode.Blur, 0.0f);

        if (delayedRequestCreditsCoroutine != null)
            StopCoroutine(delayedRequestCreditsCoroutine);

        delayedRequestCreditsCoroutine = DelayedPostCloseRequestCredits();
        base.StartCoroutine(delayedRequestCreditsCoroutine);
    }

    void GoToSalvageScreen()
    {
        UIScreen_OpenSalvage.GetInstance().EnterSalvageScreen(null, null, null);
    }

    /// <summary>
    /// Reuses the OfferwallRewards reward entry, overwriting its currency count with the pending
    /// amount. The reward is awarded before pending gold is reset and the game saved, and the
    /// dialog's continue button opens the salvage screen.
    /// </summary>
    public void RewardPendingGold()
    {
        GameData data = GameData.GetInstance();
        GameDataPlayer playerData = data.GetPlayerData();

        int gold = playerData.GetOfferwallPendingGold();
        if (gold > 0)
        {
            // Give it as 'magically granted' gold, so that the cap doesn't apply to it
            RewardSystem rs = data.GetRewardSystem();
            RewardInstance ri = rs.GetRewardInstance("OfferwallRewards", "FreeHardCurrency", 0);
            RewardInstanceDataCurrency riDataCurr = ri.GetInstanceData() as RewardInstanceDataCurrency;
            riDataCurr.m_count = gold;
            ri.Award(ItemCrateType.Bonus);

            // And the reward claimed dialog
            UIDialog_AdReward dlg = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog("UIDialog_AdReward");
            PTUIDialogManager.QueueDialog(dlg, PTUIDialogManager.BackgroundMode.Blur, 0.0f);
            dlg.SetMessage(string.Format(GameText.Get("STR_OFFERWALL_REWARD_FREEGOLD", false), GameText.GetCurrencyString(ECurrencyType.Hard, gold)));
            dlg.SetOnContinuePressed(GoToSalvageScreen);

            // And the analytics
            string item = "gold_" + gold;
            PTDeltaDNATransaction trans = AnalyticsHelper.CreateRewardTransaction("offerwall_reward", item, null, ECurrencyType.Hard, gold);
            Analytics analytics = Analytics.GetCastedInstance();
            analytics.RecordEvent_Transaction(trans, false);

            // Reset the pending and save game
            playerData.ResetOfferwallPendingGold();
            data.RequestSaveGame();
        }
    }

    /// <summary>
    /// True only when pending offerwall gold is above zero.
    /// </summary>
    public bool AnyPendingAwards
    {
        get
        {
            GameDataPlayer playerData = GameData.GetInstance().GetPlayerData();

            int gold = playerData.GetOfferwallPendingGold();
            if (gold > 0)
                return true;

            return false;
        }
    }

    /// <summary>
    /// Does nothing unless a FrontEnd instance exists.
    /// </summary>
    public void RequestOfferwallCredits()
    {
        if (FrontEnd.GetInstance() != null)
        {
            PTAdvertisingOfferwall.GetOfferwallCredits();
        }
    }

    private IEnumerator DelayedPostCloseRequestCredits()
    {
        // Delay for half a minute to allow time between the callback
        // and the request for credits, since things are messy otherwise
        float timer = 0f;
        // Adds each frame's unscaled delta until 30 seconds have passed.
        while (timer < 30.0f)
        {
            timer += Time.unscaledDeltaTime;                        // use unscaled time, as pause may be active
            yield return null;
        }

        RequestOfferwallCredits();
    }
}
