// Stand-in for the GameSparks SDK's PushRegistrationRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class PushRegistrationRequest : GSTypedRequest<PushRegistrationRequest, PushRegistrationResponse>
	{
		public PushRegistrationRequest() : base("PushRegistrationRequest")
		{
		}

		public PushRegistrationRequest SetPushId(string value)
		{
			return Set("pushId", value);
		}
	}
}
