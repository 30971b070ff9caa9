/*
 * Wraps GameSparks typed requests so that each send and its reply are reported through two static
 * hooks, sharing one GUID per request. Send builds a tracked request whose constructor raises
 * OnRequestSent and sends at once, then keeps it in a static list. When the reply arrives, the
 * handler runs the caller's callback, raises OnResponseReceived with the response JSON and removes
 * the request from the list. The list keeps a reference to each pending request until its reply
 * comes.
 */
using GameSparks;
using GameSparks.Core;
using GameSparks.Api.Responses;
using System;
using System.Collections.Generic;

public static class GSRequestTracker {
	/// <summary>
	/// Both hooks get the request's GUID, the JSON text and the parsed JSON data, so listeners can
	/// pair a request with its reply by that GUID. Null means nobody is listening, and the hook is
	/// skipped.
	/// </summary>
	public static Action<string, string, IDictionary<string, object>> OnRequestSent;
	public static Action<string, string, IDictionary<string, object>> OnResponseReceived;

	public class GSTrackedRequestBase {

		/// <summary>
		/// Set in the base constructor, which runs before the derived constructors, so the GUID
		/// already exists when OnRequestSent fires.
		/// </summary>
		protected string guid;
		public GSTrackedRequestBase() {
			guid = Guid.NewGuid().ToString ();

		}
	}

	public class GSTrackedRequest<IN, OUT> : GSTrackedRequestBase where IN : GSTypedRequest<IN, OUT> where OUT : GSTypedResponse
	{
		private Action<OUT> m_callback;

		public GSTrackedRequest(GSTypedRequest<IN, OUT> sender, Action<OUT> callback) {

			m_callback = callback;

			if (OnRequestSent != null) {
				OnRequestSent (guid, sender.JSONString, sender.JSONData);
			}

			sender.Send (OnCallbackReceived);
		}

		/// <summary>
		/// The caller's callback runs before OnResponseReceived, so the hook sees the response only
		/// after the caller has handled it.
		/// </summary>
		private void OnCallbackReceived(OUT response) {

			m_callback (response);
			if (OnResponseReceived != null) {
				OnResponseReceived (guid, response.JSONString, response.JSONData);
			}

			StopTracking (this);
		}
	}


	/// <summary>
	/// Works like GSTrackedRequest but has separate success and error callbacks. Both paths report
	/// through OnResponseReceived and stop tracking.
	/// </summary>
	public class GSTrackedRequest2<IN, OUT> : GSTrackedRequestBase where IN : GSTypedRequest<IN, OUT> where OUT : GSTypedResponse
	{
		private Action<OUT> m_successCallback;
		private Action<OUT> m_errorCallback;

		public GSTrackedRequest2(GSTypedRequest<IN, OUT> sender, Action<OUT> successCallback, Action<OUT> errorCallback) {

			m_successCallback = successCallback;
			m_errorCallback = errorCallback;

			if (OnRequestSent != null) {
				OnRequestSent (guid, sender.JSONString, sender.JSONData);
			}

			sender.Send (OnSuccessCallbackReceived, OnErrorCallbackReceived);
		}

		private void OnSuccessCallbackReceived(OUT response) {

			m_successCallback (response);
			if (OnResponseReceived != null) {
				OnResponseReceived (guid, response.JSONString, response.JSONData);
			}

			StopTracking (this);
		}

		private void OnErrorCallbackReceived(OUT response) {

			m_errorCallback (response);
			if (OnResponseReceived != null) {
				OnResponseReceived (guid, response.JSONString, response.JSONData);
			}

			StopTracking (this);
		}
	}

	/// <summary>
	/// Holds in-flight tracked requests until their reply arrives. Each entry is added after
	/// construction, and construction has already sent the request.
	/// </summary>
	private static List<GSTrackedRequestBase> m_trackedRequests = new List<GSTrackedRequestBase>();
	public static void Send<IN, OUT>(GSTypedRequest<IN, OUT> sender, Action<OUT> callback)  where IN : GSTypedRequest<IN, OUT> where OUT : GSTypedResponse {

		GSTrackedRequest<IN, OUT> request = new GSTrackedRequest<IN, OUT>(sender, callback);
		m_trackedRequests.Add (request);
	}

	public static void Send<IN, OUT>(GSTypedRequest<IN, OUT> sender, Action<OUT> successCallback, Action<OUT> errorCallback) where IN : GSTypedRequest<IN, OUT> where OUT : GSTypedResponse {

		GSTrackedRequest2<IN, OUT> request = new GSTrackedRequest2<IN, OUT>(sender, successCallback, errorCallback);
		m_trackedRequests.Add (request);
	}
	
	/// <summary>
	/// Removes the request if it is in the list. A request that is not listed is ignored.
	/// </summary>
	private static void StopTracking(GSTrackedRequestBase request) {

		if (m_trackedRequests.Contains (request)) {
			m_trackedRequests.Remove (request);
		}
	}
}
