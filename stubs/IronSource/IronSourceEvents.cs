// Stand-in for the ironSource ads SDK's events: only failures (of loads, shows and the offerwall credits query) are ever raised, as no ad is available.
using System;
using System.Collections.Generic;

public static class IronSourceEvents
{
#pragma warning disable 0067
	/// <summary>
	/// Only the five failure events below are ever raised here; the ready, open, close, credit and
	/// reward events stay silent, since no ad exists.
	/// </summary>
	public static event Action onInterstitialAdReadyEvent;
	public static event Action<IronSourceError> onInterstitialAdLoadFailedEvent;
	public static event Action onInterstitialAdShowSucceededEvent;
	public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
	public static event Action onInterstitialAdClickedEvent;
	public static event Action onInterstitialAdOpenedEvent;
	public static event Action onInterstitialAdClosedEvent;

	public static event Action onOfferwallOpenedEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action onOfferwallClosedEvent;
	public static event Action<IronSourceError> onOfferwallShowFailedEvent;
	public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;
	public static event Action<bool> onOfferwallAvailableEvent;

	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action onRewardedVideoAdStartedEvent;
	public static event Action onRewardedVideoAdEndedEvent;
#pragma warning restore 0067

	/// <summary>
	/// Raised at once, inside the failing IronSource call, so a handler runs before that call
	/// returns, while the real SDK reports later from its native side.
	/// </summary>
	internal static void OnInterstitialAdLoadFailed(IronSourceError error)
	{
		if (onInterstitialAdLoadFailedEvent != null)
		{
			onInterstitialAdLoadFailedEvent(error);
		}
	}

	internal static void OnInterstitialAdShowFailed(IronSourceError error)
	{
		if (onInterstitialAdShowFailedEvent != null)
		{
			onInterstitialAdShowFailedEvent(error);
		}
	}

	internal static void OnRewardedVideoAdShowFailed(IronSourceError error)
	{
		if (onRewardedVideoAdShowFailedEvent != null)
		{
			onRewardedVideoAdShowFailedEvent(error);
		}
	}

	internal static void OnOfferwallShowFailed(IronSourceError error)
	{
		if (onOfferwallShowFailedEvent != null)
		{
			onOfferwallShowFailedEvent(error);
		}
	}

	internal static void OnGetOfferwallCreditsFailed(IronSourceError error)
	{
		if (onGetOfferwallCreditsFailedEvent != null)
		{
			onGetOfferwallCreditsFailedEvent(error);
		}
	}
}
