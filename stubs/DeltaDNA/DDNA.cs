// Stand-in for the DeltaDNA analytics SDK: events are kept in memory and logged, nothing is sent, and engagements get no answer.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DeltaDNA
{
	public class DDNA
	{
		private static DDNA s_instance = new DDNA();
		private List<KeyValuePair<string, Dictionary<string, object>>> m_recordedEvents = new List<KeyValuePair<string, Dictionary<string, object>>>();

		public static DDNA Instance
		{
			get { return s_instance; }
		}

		public bool HasStarted { get; private set; }

		public string UserID { get; private set; }

		/// <summary>
		/// Each event recorded, by name with its parameters, oldest first.
		/// </summary>
		public IReadOnlyList<KeyValuePair<string, Dictionary<string, object>>> RecordedEvents
		{
			get { return m_recordedEvents; }
		}

		/// <summary>
		/// A null userID starts with a new random one.
		/// </summary>
		public void StartSDK(string userID)
		{
			UserID = userID ?? Guid.NewGuid().ToString();
			HasStarted = true;
		}

		public void RecordEvent(string eventName, Dictionary<string, object> eventParams)
		{
			m_recordedEvents.Add(new KeyValuePair<string, Dictionary<string, object>>(eventName, eventParams));
			Debug.Log("DeltaDNA: " + eventName + " " + MiniJSON.Json.Serialize(eventParams));
		}

		/// <summary>
		/// Nothing is sent; recorded events stay in RecordedEvents.
		/// </summary>
		public void Upload()
		{
		}

		/// <summary>
		/// The engagement service can't be reached, so the callback gets null at once.
		/// </summary>
		public void RequestEngagement(Engagement engagement, Action<Dictionary<string, object>> callback)
		{
			Debug.Log("DeltaDNA: engagement " + engagement.DecisionPoint + " gets no answer");
			callback(null);
		}
	}
}
