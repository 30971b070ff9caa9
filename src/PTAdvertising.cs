/*
 * Starts the IronSource ad SDK and its rewarded-video, interstitial and offerwall helpers from one
 * static entry point, and pauses or resumes the game around ads. Init reads the user ID from
 * DeltaDNA, picks an app key by provider name, and hands the provider, key and user ID to each
 * enabled helper. Unity calls OnApplicationPause on this component, which passes the app's pause
 * state on to the SDK.
 */
using UnityEngine;
using System.Collections.Generic;
using DeltaDNA;

public class PTAdvertising : MonoBehaviour
{
	
	private const string DEFAULT_IRONSOURCE_IOS_APPKEY = "IRONSOURCE_IOS_APP_KEY";
	private const string DEFAULT_IRONSOURCE_ANDROID_APPKEY = "IRONSOURCE_ANDROID_APP_KEY";
	
	private static bool s_ironSourceVideoAdAvailable = false;
	private static bool s_ironSourceInterstitialAvailable = false;
	
	/// <summary>
	/// Maps a provider name to an app key. Init looks its argument up here, so any name not in the
	/// table, including the empty default argument, resolves to the "Default" entry.
	/// </summary>
	private static Dictionary<string, string> s_adUnitAppKey = new Dictionary<string, string> {
																										{ "Default", DEFAULT_IRONSOURCE_ANDROID_APPKEY},
																										{"IronSource", "IRONSOURCE_APP_KEY"},
																										{"AppLovin", "APPLOVIN_APP_KEY"},
																										{"Chartboost", "CHARTBOOST_APP_KEY"},
																										{"UnityAds", "UNITYADS_APP_KEY"},
																										{"AdColony", "ADCOLONY_APP_KEY"},
																										{"Vungle", "VUNGLE_APP_KEY"},
																										{"NoAds", "NOADS_APP_KEY"},
																									};

	public static string s_userID;
	
	public delegate void VideoAdClosedDelegate(  );
	private static VideoAdClosedDelegate s_videoAdClosedDelegate = null;

	public delegate void VideoAdResultDelegate(bool bAllowReward );
	private static VideoAdResultDelegate s_videoAdResultDelegate = null;

	/// <summary>
	/// Each flag decides whether Init starts the matching helper. All three start enabled.
	/// </summary>
	private static bool s_useRewardedVideo = true;
	private static bool s_useOfferwall = true;
	private static bool s_useInterstitials = true;

	private static bool s_bVideoAdRewardEarned = false;
	
	private static bool s_isVideoAdInitialised = false;
	private static bool s_isInterstitialsInitialised = false;
	private static bool s_isOfferwallInitialised = false;


	void OnApplicationPause(bool isPaused) 
	{
		if (isPaused) 
		{
			IronSource.Agent.onApplicationPause(true);
		} 
		else 
		{
			IronSource.Agent.onApplicationPause(false);
		}
	}

	public static void Init(string adProvider = "")
	{
		s_userID = DDNA.Instance.UserID;
		
		if (!s_adUnitAppKey.ContainsKey(adProvider))
		{
			adProvider = "Default";
		}
		
		string appKey = s_adUnitAppKey[adProvider];
		
		// The user ID is set before the SDK is initialised, and each helper then receives the same
		// ID.
		IronSource.Agent.setUserId(s_userID);
		
		IronSource.Agent.init(appKey);
		
		if( s_useRewardedVideo )
		{
			PTAdvertisingRewardedVideo.InitRewardedVideos(adProvider, appKey, s_userID);
		}
		
		if( s_useInterstitials )
		{
			PTAdvertisingInterstitial.InitInterstitials(adProvider, appKey, s_userID);
		}
		
		if( s_useOfferwall )
		{
			PTAdvertisingOfferwall.InitOfferwall(adProvider, appKey, s_userID);
		}
		
		// Runs only after all enabled helpers have been initialised.
		IronSource.Agent.validateIntegration();
	}
	
	public static void AdvertisementDisplayed()
	{
		ThirdPartyGamePause.GetInstance().PauseUnityContext( );
	}

	public static void AdvertisementDismissed()
	{
		ThirdPartyGamePause.GetInstance().ResumeUnityContext( );
	}
}
