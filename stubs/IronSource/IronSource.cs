// Stand-in for the ironSource ads SDK: no ad is ever available; a show or load reports its failure through IronSourceEvents.
public class IronSource
{
	private static IronSource s_agent = new IronSource();

	public static IronSource Agent
	{
		get { return s_agent; }
	}

	public void init(string appKey, params string[] adUnits)
	{
	}

	public void setUserId(string userId)
	{
	}

	public void validateIntegration()
	{
	}

	public void onApplicationPause(bool isPaused)
	{
	}

	public bool isInterstitialReady()
	{
		return false;
	}

	public void loadInterstitial()
	{
		IronSourceEvents.OnInterstitialAdLoadFailed(NoFill());
	}

	public void showInterstitial()
	{
		IronSourceEvents.OnInterstitialAdShowFailed(NoFill());
	}

	/// <summary>
	/// No video is ever available, so showing one fails.
	/// </summary>
	public void showRewardedVideo(string placementName = null)
	{
		IronSourceEvents.OnRewardedVideoAdShowFailed(NoFill());
	}

	public void showOfferwall()
	{
		IronSourceEvents.OnOfferwallShowFailed(NoFill());
	}

	public void getOfferwallCredits()
	{
		IronSourceEvents.OnGetOfferwallCreditsFailed(NoFill());
	}

	private static IronSourceError NoFill()
	{
		return new IronSourceError("No ad available");
	}
}
