using UnityEngine;

public class PTAnalyticsAppsFlyer
{
	//AppsFlyer Analytics Methods

	public PTAnalyticsAppsFlyer () {}

	/// <summary>
	/// Init the analytics with the sdk keys.
	/// </summary>
	/// <param name="sdkKey">SDK key.</param>
	/// <param name="appID_IOS">iOS app ID.</param>
	/// <param name="appID_Android">Android app ID.</param>
	/// <param name="deltaDNACustomerID">deltaDNA customer ID.</param>
	public void Init( string sdkKey, string appID_IOS, string appID_Android, string deltaDNACustomerID = "")
	{
		//Ensure links with deltaDNA for analysis
		if( !string.IsNullOrEmpty( deltaDNACustomerID ) )
		{
			// Set before init so the first tracked launch carries the same customer ID. It is
			// skipped when the ID is null or empty.
			AppsFlyer.setCustomerUserID( deltaDNACustomerID );
		}

		//AppsFlyer track launch time
		AppsFlyer.init (sdkKey);

#if UNITY_IOS
		AppsFlyer.setAppID (appID_IOS);
#else
		AppsFlyer.setAppID (appID_Android);
#endif

		AppsFlyer.setIsDebug (false);

		// The object and method names are passed as strings. Renaming them breaks the callbacks
		// without any compile error.
		AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks","onInAppBillingSuccess","onInAppBillingFailure");

		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks");
	}
}
