// Stand-in for the GameSparks SDK's RegistrationRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class RegistrationRequest : GSTypedRequest<RegistrationRequest, RegistrationResponse>
	{
		public RegistrationRequest() : base("RegistrationRequest")
		{
		}

		public RegistrationRequest SetUserName(string value)
		{
			return Set("userName", value);
		}

		public RegistrationRequest SetPassword(string value)
		{
			return Set("password", value);
		}

		public RegistrationRequest SetDisplayName(string value)
		{
			return Set("displayName", value);
		}
	}
}
