using UnityEngine;

/* This class manages requests for rewarded videos.

    You can get more information at:
	    iOS - https://developers.ironsrc.com/ironsource-mobile/ios/ios-sdk/#step-1
	    Android - https://developers.ironsrc.com/ironsource-mobile/android/android-sdk/#step-1
*/


public static class PTAdvertisingRewardedVideo
{
    /// <summary>
    /// This is set only by the availability callback. IsVideoAdvertAvailable returns this cached
    /// value, not a live query.
    /// </summary>
    private static bool s_ironSourceVideoAdAvailable = false;

    //the VideoAdResultDelegate delegate to limit access by public.
    private static VideoAdResultDelegate s_videoAdResultDelegate;

    //the VideoAdClosedDelegate delegate to limit access by public.
    private static VideoAdClosedDelegate s_videoAdClosedDelegate;

    //Bool value to tell the SDK we have played an ad video
	private static bool s_bVideoAdRewardEarned = false;

    //Bool value to tell the SDK the video has been closed
    private static bool s_bVideoAdRewardClosed = false;

	//Bool value to signify whether a video ad is playing or not
	private static bool s_bVideoAdIsPlaying = false;

	// Tracks whether we've been initialised (so we don't initialised more than once)
	private static bool s_isVideoAdInitialised = false;

    // Sets the ad provider to use rewarded video - Currently IronSource
	static string s_strVideoAdProvider = "IronSource";

	/// Init all the rewarded video.
	///
	/// `adProvider`: The name of the rewarded video ad provider.
	/// `appKey`: The app key used for initialisation for the ad provider. This can differ between platforms.
	/// `userID`: A unique ID for this user, which can help track the user.
	public static void InitRewardedVideos(string adProvider, string appKey, string userID)
    {
        if (!s_isVideoAdInitialised)
        {
			InitIronSourceVideoAd(adProvider, appKey, userID);
		}
    }

	/// Gets whether our rewarded videos have been initialised or not.
	public static bool IsRewardedVideoInitialised()
	{
		return s_isVideoAdInitialised;
	}

	/// Display a rewarded video advert.
	public static void DisplayVideoAdvert(VideoAdResultDelegate  adFinishedDel = null, VideoAdClosedDelegate adClosedDel = null, string strLocation = null)
	{
		// Each display replaces the previous delegates and resets both flags, so a reward or close
		// from an earlier video cannot combine with this one.
		s_videoAdResultDelegate = adFinishedDel;
        s_videoAdClosedDelegate = adClosedDel;

        s_bVideoAdRewardEarned = false;
        s_bVideoAdRewardClosed = false;

		// Set before the show call. It is cleared by the closed or show-failed callback.
		s_bVideoAdIsPlaying = true;

        if (s_strVideoAdProvider == "IronSource")
        {
			// A null or empty location uses the default placement.
			if(!string.IsNullOrEmpty(strLocation)) {
				IronSource.Agent.showRewardedVideo(strLocation);
			} else {
				IronSource.Agent.showRewardedVideo();
			}
			
        }
	}

	/// Is a rewarded video advert available for display.
	public static bool IsVideoAdvertAvailable(string strLocation = null)
	{
		// strLocation does not affect the result. Only the cached availability is returned.
		bool bIsAdAvailable = false;

		if(s_strVideoAdProvider == "IronSource")
		{
			bIsAdAvailable = s_ironSourceVideoAdAvailable;
		}

		return bIsAdAvailable;
	}

	/// Is a rewarded video playing
	public static bool IsVideoPlaying()
	{
		return s_bVideoAdIsPlaying;
	}
	#region IRONSOURCE FUNCTIONS

	/// Initialises iron source rewarded video
	static void InitIronSourceVideoAd(string adProvider, string appKey, string userID) {

		IronSource.Agent.init (appKey, IronSourceAdUnits.REWARDED_VIDEO);

		IronSourceEvents.onRewardedVideoAdOpenedEvent += IronSourceRewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += IronSourceRewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += IronSourceRewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += IronSourceRewardedVideoAdShowFailedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += IronSourceVideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent += IronSourceVideoStartEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += IronSourceVideoEndEvent;

        s_isVideoAdInitialised = true;
    }
	#endregion

	#region IRONSOURCE CALLBACKS

	/// Callback when an ad unit is opened
	/// Used for tracking
	static void IronSourceRewardedVideoAdOpenedEvent()
	{
		PTAdvertising.AdvertisementDisplayed();
	}

	/// Callback when the user has dismissed an ad unit and returned to your application.
	/// Good time to regain control of your application and resume game play.
	static void IronSourceRewardedVideoAdClosedEvent()
	{
		//Not give rewards until the user watches video and closes it.
		s_bVideoAdRewardClosed = true;
		// The closed and rewarded events may arrive in either order. Whichever arrives second
		// grants the reward.
		s_bVideoAdIsPlaying = false;
		GiveRewardIfVideoFinishedAndClosed();

        // The analytics close hook runs after any reward has been granted.
        PTAnalytics.GetInstance().OnVideoAdvertClosed();

		PTAdvertising.AdvertisementDismissed( );
	}

	/// Callback when the ad unit could not be shown
	static void IronSourceRewardedVideoAdShowFailedEvent(IronSourceError error)
	{
		s_bVideoAdIsPlaying = false;

		if (s_videoAdClosedDelegate != null) {
			VideoAdClosedDelegate closedDel = s_videoAdClosedDelegate;
			s_videoAdClosedDelegate = null;
			closedDel ();
		}
	}

	/// Callback when the ad availability has changed
	static void IronSourceVideoAvailabilityChangedEvent(bool available)
	{
		s_ironSourceVideoAdAvailable = available;
    }

	/// Callback when an ad unit began playing the video
	static void IronSourceVideoStartEvent()
	{
        PTAnalytics.GetInstance().OnVideoAdvertStarted();
    }

	/// Callback when the user has finished watching a video end card if available, or the video if a video completion event didnt fire
	static void IronSourceVideoEndEvent()
	{
        PTAnalytics.GetInstance().OnVideoAdvertFinished();
    }

	/// Callback when the user completes the ad unit and is entitled to the reward.
	static void IronSourceRewardedVideoAdRewardedEvent(IronSourcePlacement placement)
	{
		// Example: if close has already happened, the reward is granted here. If not, it waits for
		// the closed callback.
		s_bVideoAdRewardEarned = true;
        GiveRewardIfVideoFinishedAndClosed();
    }
	#endregion

	static void GiveRewardIfVideoFinishedAndClosed() {
		// Both flags are required. A video that is closed without earning a reward never calls
		// either delegate.
		if (s_bVideoAdRewardClosed && s_bVideoAdRewardEarned) {
			// The delegate is cleared after one call, so repeated events for the same video cannot
			// grant the reward twice.
			if (s_videoAdResultDelegate != null) {

				//activate the ad granting delegate if not null
				s_videoAdResultDelegate(s_bVideoAdRewardEarned);
                //clear the result delegate for next time a video is played
                s_videoAdResultDelegate = null;

			} else {
				//Not controlling the result delegate, cannot give the currency to the player!
			}

			//Close the AdController when we have claimed the reward.
			if (s_videoAdClosedDelegate != null) {
				// The closed delegate is also called only once, and only after both flags are set.
				s_videoAdClosedDelegate ();

                s_videoAdClosedDelegate = null;
			}
		}
	}

	/// Delegate called when video ad is closed
	public delegate void VideoAdClosedDelegate();

	/// <summary>
	/// Delegate callback that fires when the player has earned the reward from a video.
	/// </summary>
	/// <param name="bAllowReward">Allow Reward: Is reward the player should be given.</param>
	public delegate void VideoAdResultDelegate(bool bAllowReward);
}
