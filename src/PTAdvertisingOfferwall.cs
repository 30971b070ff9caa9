using UnityEngine;

/* This class manages requests for offer wall.

    You can get more information at:
	    iOS - https://developers.ironsrc.com/ironsource-mobile/ios/ios-sdk/#step-1
	    Android - https://developers.ironsrc.com/ironsource-mobile/android/android-sdk/#step-1
*/

public static class PTAdvertisingOfferwall
{
	//whether IronSource reports the offerwall as available.
    private static bool s_ironSourceOfferWallAvailable = false;

    //the OfferwallResultDelegate delegate to limit access by public.
    private static OfferwallResultDelegate s_offerwallResultDelegate;

    //the OfferwallClosedDelegate delegate to limit access by public.
    private static OfferwallClosedDelegate s_offerwallClosedDelegate;

	// Tracks whether we've been initialised (so we don't initialised more than once)
    static private bool s_isOfferwallInitialised = false;

	// Sets the ad provider to use Offerwall - Can be IronSource
	static string s_strOfferwallAdProvider = "IronSource";

    /// Gets whether the offerwall is supported on this platform.
    public static bool IsSupported
    {
        // This is a constant true, so the IsSupported check in IsOfferwallAvailable never returns
        // false.
        get
        {
            return true;
        }
    }


    /// Init the offerwall service.
    ///
    /// `adProvider`: The name of the offerwall ad provider.
    /// `appKey`: The app key used for initialisation for the ad provider. This can differ between platforms.
    /// `userID`: A unique ID for this user, which can help track the user.
    public static void InitOfferwall(string adProvider, string appKey, string userID)
    {
        // The flag is set inside InitIronSourceOfferwall, so repeat calls neither re-init nor
        // subscribe the handlers twice.
        if (!s_isOfferwallInitialised)
        {
            InitIronSourceOfferwall(adProvider, appKey, userID);
        }
    }

	/// Gets whether the offerwall is initialised or not.
	public static bool IsOfferwallInitialised()
	{
		return s_isOfferwallInitialised;
	}

	/// Display the offerwall.
	public static void DisplayOfferwall()
	{
		if(s_strOfferwallAdProvider == "IronSource")
		{
			IronSource.Agent.showOfferwall();
			MonoBehaviour.print("IronSource: Show Offerwall");
		}
	}

	/// Request a check for rewards available from the offerwall.
	public static void GetOfferwallCredits()
	{
		// The result comes back asynchronously, through IronSourceOfferwallAdCreditedEvent on
		// success or IronSourceGetOfferwallCreditsFailEvent on failure.
		IronSource.Agent.getOfferwallCredits();
	}
		
	/// Is an offerwall available for display.
	public static bool IsOfferwallAvailable()
	{
		bool bOfferwallAvailable = false;

		if(!IsSupported)
		{
			return false;
		}

		// The answer depends only on the provider name. s_ironSourceOfferWallAvailable is not read
		// here.
		if(s_strOfferwallAdProvider == "IronSource")
		{
            bOfferwallAvailable = true;
			MonoBehaviour.print("IronSource: Is Offerwall Available - " + bOfferwallAvailable);
		}

		return bOfferwallAvailable;
	}


    //Called whenever the offerwall result and closed handlers are to be set.
    public static void SetProviderDelegates(OfferwallResultDelegate resultCallback, OfferwallClosedDelegate closedCallback)
    {
        // Both handlers are replaced together. Passing null for either one means later results or
        // closes reach no one.
        s_offerwallResultDelegate = resultCallback;
        s_offerwallClosedDelegate = closedCallback;
    }



	/// Delegate callback that fires when the Offerwall closes

	public delegate void OfferwallClosedDelegate();

	/// <summary>
	/// Delegate callback that fires when the Offerwall gives a result.
	/// </summary>
	/// <param name="rewardCount">Reward Count: The result of the rewards.</param>
	public delegate void OfferwallResultDelegate(int rewardCount);
	#region IRONSOURCE FUNCTIONS

	/// Initialises iron source offerwall
	static void InitIronSourceOfferwall(string adProvider, string appKey, string userID) {

		//tell iron source we want to client side callbacks for this as we've disabled them in the setting menu
		IronSourceConfig.Instance.setClientSideCallbacks(true);

		//ironsource init using our app key (recieved at time of implementation)
		IronSource.Agent.init (appKey, IronSourceAdUnits.OFFERWALL);

		// The handlers are subscribed after init and before the flag is set, so every event fired
		// after this method returns has a listener.
		IronSourceEvents.onOfferwallOpenedEvent += IronSourceOfferwallOpenedEvent;
		IronSourceEvents.onOfferwallAdCreditedEvent += IronSourceOfferwallAdCreditedEvent;
		IronSourceEvents.onOfferwallClosedEvent += IronSourceOfferwallClosedEvent;
		IronSourceEvents.onOfferwallShowFailedEvent += IronSourceOfferwallShowFailEvent;
		IronSourceEvents.onGetOfferwallCreditsFailedEvent += IronSourceGetOfferwallCreditsFailEvent;
		IronSourceEvents.onOfferwallAvailableEvent += IronSourceOfferwallAvailabilityChangedEvent;
     
        MonoBehaviour.print("IronSource: Initialising Offerwall with Ad Provider " + adProvider + " AppKey: " + appKey);

        MonoBehaviour.print("IronSource: Offerwall successfully initialised");
        s_isOfferwallInitialised = true;
    }
	#endregion
	#region IRONSOURCE CALLBACKS
	/// Callback for when successfully connect to IronSource  and the button is activated
	static void IronSourceOfferwallAvailabilityChangedEvent(bool available)
	{
		// This value is only stored. Nothing in this class reads it.
		s_ironSourceOfferWallAvailable = available;
	}

	/// Callback for offerwall opened
	static void IronSourceOfferwallOpenedEvent()
	{
		MonoBehaviour.print("IronSource: Offerwall successfully opened");
		PTAdvertising.AdvertisementDisplayed();
	}

	/// Callback for offerwall closed

	static void IronSourceOfferwallClosedEvent()
	{
		MonoBehaviour.print("IronSource: Offerwall closed");

		// The game's closed handler runs before PTAdvertising hears about the dismissal.
		if (s_offerwallClosedDelegate != null) {
			s_offerwallClosedDelegate();
		}

        PTAdvertising.AdvertisementDismissed();
    }

	/// Callback if show fail on offerwall

	static void IronSourceOfferwallShowFailEvent(IronSourceError error)
	{
		MonoBehaviour.print("IronSource: Offerwall failed to show: " + error.getDescription());
    }

	/// Callback for when ad is credited
	// dict is a Dictionary<string, object>
	static void IronSourceOfferwallAdCreditedEvent(System.Collections.Generic.Dictionary<string,object>dict)
	{
		// The dictionary must hold "credits" and "totalCredits". If either key is missing,
		// indexing throws KeyNotFoundException.
		MonoBehaviour.print("I got OfferwallAdCreditedEvent, current credits = " + dict["credits"] + "totalCredits = " + dict["totalCredits"]);
		// The cast needs a string value and int.Parse needs integer text, for example "5" gives 5.
		// Only "credits" is passed on, never "totalCredits".
		int tapjoyRewardCount = int.Parse((string)dict["credits"]);



		//Make the check for any credits here
		if (s_offerwallResultDelegate != null) {
			// With no result delegate set, the credited amount is logged and then dropped.
			s_offerwallResultDelegate(tapjoyRewardCount);
		} else {
			//Cannot give rewards since no one is listening.
		}
	}

	/// Callback for get offerwall credits fail

	static void IronSourceGetOfferwallCreditsFailEvent(IronSourceError error)
	{
		MonoBehaviour.print("IronSource: Offerwall get credits failed: " + error.getDescription());
    }
	#endregion
}
