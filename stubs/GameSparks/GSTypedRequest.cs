// Stand-in for the GameSparks SDK's request base: the game's server is not reachable here, so every request is answered with a timeout error.
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using UnityEngine;

namespace GameSparks.Core
{
	/// <summary>
	/// The answer comes through GameSparksUnity on the frame after Send, as it would from the
	/// server, never inside Send itself.
	/// </summary>
	public class GSTypedRequest<TRequest, TResponse>
		where TRequest : GSTypedRequest<TRequest, TResponse>
		where TResponse : GSTypedResponse
	{
		private GSRequestData m_data = new GSRequestData();

		protected GSTypedRequest(string requestType)
		{
			m_data.BaseData["@class"] = "." + requestType;
		}

		public IDictionary<string, object> JSONData
		{
			get { return m_data.BaseData; }
		}

		public string JSONString
		{
			get { return m_data.JSON; }
		}

		protected TRequest Set(string key, object value)
		{
			m_data.BaseData[key] = value is GSData ? ((GSData)value).BaseData : value;
			return (TRequest)this;
		}

		public void Send(Action<TResponse> callback)
		{
			Send(callback, callback);
		}

		/// <summary>
		/// A reply with errors goes to errorCallback, any other to successCallback.
		/// </summary>
		public void Send(Action<TResponse> successCallback, Action<TResponse> errorCallback)
		{
			Dictionary<string, object> error = new Dictionary<string, object>();
			error["error"] = "timeout";
			Dictionary<string, object> answer = new Dictionary<string, object>();
			answer["error"] = error;

			TResponse response = (TResponse)Activator.CreateInstance(typeof(TResponse));
			response.SetData(new GSData(answer));

			Debug.Log("GameSparks: " + JSONString + " answered " + response.JSONString);
			GS.QueueReply(() =>
			{
				Action<TResponse> callback = response.HasErrors ? errorCallback : successCallback;
				if (callback != null)
				{
					callback(response);
				}
			});
		}
	}
}
