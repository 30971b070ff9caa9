/*
 * Offers a patrol rescan either paid for with currency or free after a rewarded video. Callers set
 * the price label with SetCurrency and both callbacks before the player acts, since
 * OnPurchasePressed and the video's reward path call them without checking for null. The video
 * button appears only while a video advert is available, and on every frame it either enables the
 * ad or shows the countdown until the next free patrol.
 */
using UnityEngine;
using System;

public class UIDialog_PatrolRescan : PTUIDialogBase
{
    [SerializeField]
    private DrateLinMeshPro m_currencyLabel;

	[SerializeField]
	private UIAdButton 	  m_videoAdButton;
	

    public delegate void OnButtonPressed();
    public delegate void OnVideoAdWatched();

    private OnButtonPressed     m_onPurchasePressed;
    private OnVideoAdWatched    m_onVideoAdWatched;
	/// <summary>
	/// Fetched on the first Open; Update does nothing with the button until then.
	/// </summary>
	private GameDataAdvertising m_advertisingData = null;


	public override void Open()
	{
		base.Open();

		if ( m_advertisingData == null )
			m_advertisingData = GameData.GetInstance().GetAdvertisingData();

		// The rescan format string is filled with an empty string here, so the video button shows
		// no price.
		m_videoAdButton.SetText(string.Format( GameText.Get("STR_RESCAN_NOW_BTN"), string.Empty));

		// Called once directly so the button's ad state and timer are right before the first frame
		// update.
		Update();

		// Only show the video button when a video advert is available
		if (PTAdvertisingRewardedVideo.IsVideoAdvertAvailable())
			m_videoAdButton.gameObject.SetActive(true);
		else
			m_videoAdButton.gameObject.SetActive(false);
    }

	protected override void Update ()
	{
		base.Update();

		if (m_advertisingData != null)
		{
			if ( m_advertisingData.IsFreePatrolAvailable() == true )
			{
				m_videoAdButton.SetAdActive(true);
			}
			else
			{
				m_videoAdButton.SetAdActive( false );

				// Time until a free patrol is available again, shown on the button while the ad is
				// turned off.
				TimeSpan patrolFreeLeft = m_advertisingData.GetFreePatrolsLeftTime();
				m_videoAdButton.UpdateTimer( patrolFreeLeft );
			}
		}
	}

    public void SetCurrency( ECurrencyType currencyType, int currency)
    {
        m_currencyLabel.text = string.Format(GameText.Get("STR_RESCAN_NOW_BTN"), GameText.GetCurrencyString(currencyType, currency));
    }

    public void SetOnPurchasePressed( OnButtonPressed onPurchasePressed )
    {
        m_onPurchasePressed = onPurchasePressed;
    }

    public void SetOnVideoAdWatched( OnVideoAdWatched onVideoAdWatched)
    {
        m_onVideoAdWatched = onVideoAdWatched;
    }

    /// <summary>
    /// Closes first, then runs the purchase callback, which must already have been set.
    /// </summary>
    public void OnPurchasePressed()
    {
        Close();
        m_onPurchasePressed();
    }

    /// <summary>
    /// Starts the video before closing; the outcome arrives later through FinishedWatchingAd and
    /// ClosedVideoAd.
    /// </summary>
    public void DisplayAdvertDialog()
    {
        // Show free rescan video
        WatchAdForFreePatrol();

        // Close the dialog
        Close();
    }

    /// <summary>
    /// Called when the video ends. When a reward is allowed, it runs the caller's callback, counts
    /// one used free patrol and queues a reward dialog whose message includes the integrity
    /// percentage. Analytics record the result either way.
    /// </summary>
    private void FinishedWatchingAd( bool isAllowReward )
    {
        if ( isAllowReward == true )
        {
            m_onVideoAdWatched();
            
			GameData.GetInstance().GetAdvertisingData().IncrementUsedFreePatrolsCounter();
			
			// Reward dialog
            UIDialog_AdReward rewardDialog = (UIDialog_AdReward)PTUIDialogManager.GetListedDialog( "UIDialog_AdReward" );
            PTUIDialogManager.QueueDialog( rewardDialog , PTUIDialogManager.BackgroundMode.Blur);
            rewardDialog.SetMessage( string.Format( GameText.Get("STR_WATCH_VIDEO_COMPLETION_PATROL"), AdvertisingData.Get().RestoreIntegrityPercentage ) );
        }

		// ANALYTICS
		Analytics.GetCastedInstance().RecordEvent_AdVideoFinished( "CampaignMap_FreePatrolRescan", isAllowReward , "");


    }
	
    private void CanceledWatchindAd()
    {
        // Show confirmation dialog again
        PTUIDialogManager.QueueDialog( this , PTUIDialogManager.BackgroundMode.Blur);
    }

    /// <summary>
    /// Reports a failed view only if the stats tracker says the video did not finish, so a
    /// completed view is not recorded here a second time.
    /// </summary>
    private void ClosedVideoAd()
    {
        // If video didn't run completely, report analytics
        if ( !Analytics.GetCastedInstance ().GetStatsTracker ().IsVideoAdvertFinished () )
            Analytics.GetCastedInstance().RecordEvent_AdVideoFinished("CampaignMap_FreePatrolRescan", false , "");
    }

	private void WatchAdForFreePatrol()
	{
		// ANALYTICS
		Analytics.GetCastedInstance().RecordEvent_AdVideoStarted( "CampaignMap_FreePatrolRescan","");
		
		PTAdvertisingRewardedVideo.DisplayVideoAdvert( FinishedWatchingAd, ClosedVideoAd );
	}

}
