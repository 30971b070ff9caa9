/// <summary>
/// A delegate function type to act as a helper for calls to Engage()
/// In particular, it represents a callback delegate for when a response comes back from 
/// a Engage() call; all we would have to do then is to pass that delegate as the responseDelegate param
/// to Engage()!
/// </summary>
/// <param name="response">
/// The HTTP response data, as a string, for you to parse.
/// </param>
/// <param name="statusCode">
/// The HTTP status code, to see what the server thought about our request
/// </param>
/// <param name="error">
/// Text error description (if applicable).  If the server has told us something's gone wrong, read this
/// to find out what it is... 
/// </param>
using UnityEngine;

namespace DeltaDNA {
	/// <summary>
	/// statusCode is the HTTP status. error holds text only when the server reports a problem;
	/// otherwise read response.
	/// </summary>
	public delegate void EngageResponse(string response, int statusCode, string error);
}
