using GameSparks.Api.Responses;
using GameSparks.Core;

/// <summary>
/// A GameSparks authentication request whose parameters are set one by one by name
/// (GSManager's Google Play connect).
/// </summary>
public class PTGooglePlayConnectRequest : GSTypedRequest<PTGooglePlayConnectRequest, AuthenticationResponse>
{
	public PTGooglePlayConnectRequest() : base("GooglePlayConnectRequest")
	{
	}

	protected PTGooglePlayConnectRequest(string requestType) : base(requestType)
	{
	}

	public PTGooglePlayConnectRequest setParam(string key, string value)
	{
		return Set(key, value);
	}
}
