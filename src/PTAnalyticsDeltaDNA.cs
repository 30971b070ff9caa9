using System.Collections.Generic;
using DeltaDNA;

/// <summary>
/// Hands the game's analytics events to the DeltaDNA SDK, which records them and uploads them in
/// batches.
/// </summary>
public class PTAnalyticsDeltaDNA
{
	public enum ESocialPlatform
	{
		FACEBOOK
	}

	/// <summary>
	/// Starts the SDK with a new user ID unless it has already started.
	/// </summary>
	public PTAnalyticsDeltaDNA()
	{
		if (!DDNA.Instance.HasStarted)
		{
			DDNA.Instance.StartSDK(null);
		}
	}

	public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
	{
		DDNA.Instance.RecordEvent(eventName, eventParams);
	}

	public void UploadNow()
	{
		DDNA.Instance.Upload();
	}
}
