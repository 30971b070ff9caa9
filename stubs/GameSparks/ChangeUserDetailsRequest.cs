// Stand-in for the GameSparks SDK's ChangeUserDetailsRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
	{
		public ChangeUserDetailsRequest() : base("ChangeUserDetailsRequest")
		{
		}

		public ChangeUserDetailsRequest SetNewPassword(string value)
		{
			return Set("newPassword", value);
		}

		public ChangeUserDetailsRequest SetDisplayName(string value)
		{
			return Set("displayName", value);
		}
	}
}
