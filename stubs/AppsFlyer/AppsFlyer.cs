// Stand-in for the AppsFlyer attribution SDK: events are kept in memory and logged, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	private static List<KeyValuePair<string, Dictionary<string, string>>> s_trackedEvents = new List<KeyValuePair<string, Dictionary<string, string>>>();

	/// <summary>
	/// Each event tracked, by name with its values, oldest first.
	/// </summary>
	public static IReadOnlyList<KeyValuePair<string, Dictionary<string, string>>> TrackedEvents
	{
		get { return s_trackedEvents; }
	}

	public static void init(string devKey)
	{
	}

	public static void setAppID(string appID)
	{
	}

	public static void setIsDebug(bool shouldEnable)
	{
	}

	public static void setCustomerUserID(string id)
	{
	}

	/// <summary>
	/// No purchase is validated and no conversion data arrives, so the named callbacks are never
	/// called.
	/// </summary>
	public static void createValidateInAppListener(string objectName, string callbackMethod, string callbackFailedMethod)
	{
	}

	public static void loadConversionData(string objectName)
	{
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		s_trackedEvents.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, eventValues));
		Debug.Log("AppsFlyer: " + eventName + " " + DeltaDNA.MiniJSON.Json.Serialize(eventValues));
	}
}
