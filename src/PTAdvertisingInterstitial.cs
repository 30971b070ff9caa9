using UnityEngine;

// This class manages requests for interstitial advertisements.
public static class PTAdvertisingInterstitial
{
	// Sets the ad provider to use interstitial advertisement - Currently IronSource
	static string s_strInterstitialAdProvider = "IronSource";

	// Tracks whether we've been initialised (so we don't initialised more than once)
	static private bool s_isInterstitialsInitialised = false;
    /// Init all the interstitials.
    ///
    /// `adProvider`: The name of the interstitial ad provider.
    /// `appKey`: The app key used for initialisation for the ad provider. This can differ between platforms.
    /// `userID`: A unique ID for this user, which can help track the user.
    public static void InitInterstitials(string adProvider, string appKey, string userID)
    {
        // This flag is the only guard against a second init. The init method sets it, so repeat
        // calls do nothing and the event handlers are never subscribed twice.
        if (!s_isInterstitialsInitialised)
        {
            InitIronSourceInterstitialAd(adProvider, appKey, userID);
        }
    }

	/// Gets whether our interstitials centre have been initialised or not.
	public static bool IsInterstitialsInitialised()
	{
		return s_isInterstitialsInitialised;
	}

	/// Display an interstitial advert.
	public static void DisplayInterstitialAdvert()
	{
		// The provider is fixed to "IronSource". Any other value would make this method do
		// nothing.
		if(s_strInterstitialAdProvider == "IronSource")
		{
			// A load is requested only when no interstitial is ready. The show call is made
			// straight after in either case.
			if(!IronSource.Agent.isInterstitialReady())	{
				IronSource.Agent.loadInterstitial();
			}
			IronSource.Agent.showInterstitial();
			MonoBehaviour.print("IronSource: Show Interstitial");

		}
       
	}

	/// Is an interstitial advert available for display.
	public static bool IsInterstitialAdvertAvailable()
	{
		bool bISAdvailable = false;

		if(s_strInterstitialAdProvider == "IronSource")
		{
			bISAdvailable = IronSource.Agent.isInterstitialReady();
			MonoBehaviour.print("IronSource: Is Interstitial Available - " + bISAdvailable);
		}

		return bISAdvailable;
	}
	/// <summary>
	/// Order matters here: init first, then subscribe the handlers, then set the flag. The first
	/// load is requested last, so the ready and failed callbacks are already attached when it
	/// reports.
	/// </summary>
	static void InitIronSourceInterstitialAd(string adProvider, string appKey, string userID) {
		//ironsource init
		IronSource.Agent.init (appKey, IronSourceAdUnits.INTERSTITIAL);
        IronSourceEvents.onInterstitialAdReadyEvent += IronSourceISReady;
        IronSourceEvents.onInterstitialAdLoadFailedEvent += IronSourceISLoadFailedEvent;
        IronSourceEvents.onInterstitialAdShowSucceededEvent += IronSourceISShowSuccess;
        IronSourceEvents.onInterstitialAdShowFailedEvent += IronSourceISShowFail;
        IronSourceEvents.onInterstitialAdClickedEvent += IronSourceISAdClicked;
        IronSourceEvents.onInterstitialAdOpenedEvent += IronSourceISDidOpenEvent;
        IronSourceEvents.onInterstitialAdClosedEvent += IronSourceISDidClose;
		MonoBehaviour.print("IronSource: Initialising Interstitial Advert with Ad Provider " + adProvider + " AppKey: " + appKey);

        MonoBehaviour.print("IronSource: Interstitial successfully initialised");
        s_isInterstitialsInitialised = true;

        IronSource.Agent.loadInterstitial();
	}
	#region IRONSOURCE CALLBACKS

	/// Callback when the interstitial advert is shown
	static void IronSourceISShowSuccess()
    {
		MonoBehaviour.print("IronSource: Interstitial succeded to show advert");
		// The display and dismiss notifications to PTAdvertising come in pairs: this one on show,
		// the other one on close.
		PTAdvertising.AdvertisementDisplayed();

    }

	/// Callback when the interstitial fails to show. `error`: Error thrown when showing fails.
	static void IronSourceISShowFail(IronSourceError error)
	{
		MonoBehaviour.print("IronSource: Interstitial failed to show advert: " + error.getDescription());
        // After a failed show, a new load is requested only if nothing is ready, so an ad that is
        // already loaded is not replaced.
        if (!IronSource.Agent.isInterstitialReady())
        {
            IronSource.Agent.loadInterstitial();
        }
    }

	/// Callback when content is loaded.
	static void IronSourceISReady()
    {
        MonoBehaviour.print("IronSource:  Interstitial is ready");
    }

	/// Callback when content fails to load
	/// `error`: Error describing the load failure
	static void IronSourceISLoadFailedEvent(IronSourceError error)
    {
        MonoBehaviour.print("IronSource:  Interstitial failed to load: " + error.getDescription());
    }

	/// Callback when the interstitial advert is clicked
	static void IronSourceISAdClicked()
    {
		MonoBehaviour.print("IronSource: Interstitial advert was clicked");

    }

	/// Callback when the interstitial advert has opened
	static void IronSourceISDidOpenEvent()
    {
		MonoBehaviour.print("IronSource:  Interstitial opened advert");


    }

	/// Callback when the interstitial advert has closed
	static void IronSourceISDidClose()
    {
		MonoBehaviour.print("IronSource: Interstitial closed advert");

        // The dismissal is reported first. Then the next interstitial is preloaded so one is ready
        // for the next DisplayInterstitialAdvert.
        PTAdvertising.AdvertisementDismissed();

        if (!IronSource.Agent.isInterstitialReady())
        {
            IronSource.Agent.loadInterstitial();
        }
    }
	#endregion
}
