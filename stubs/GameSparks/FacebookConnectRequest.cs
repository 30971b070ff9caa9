// Stand-in for the GameSparks SDK's FacebookConnectRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
	{
		public FacebookConnectRequest() : base("FacebookConnectRequest")
		{
		}

		public FacebookConnectRequest SetAccessToken(string value)
		{
			return Set("accessToken", value);
		}

		public FacebookConnectRequest SetSwitchIfPossible(bool value)
		{
			return Set("switchIfPossible", value);
		}
	}
}
