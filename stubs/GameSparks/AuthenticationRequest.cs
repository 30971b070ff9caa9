// Stand-in for the GameSparks SDK's AuthenticationRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class AuthenticationRequest : GSTypedRequest<AuthenticationRequest, AuthenticationResponse>
	{
		public AuthenticationRequest() : base("AuthenticationRequest")
		{
		}

		public AuthenticationRequest SetUserName(string value)
		{
			return Set("userName", value);
		}

		public AuthenticationRequest SetPassword(string value)
		{
			return Set("password", value);
		}
	}
}
