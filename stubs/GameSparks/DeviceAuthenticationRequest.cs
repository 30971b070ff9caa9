// Stand-in for the GameSparks SDK's DeviceAuthenticationRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
	{
		public DeviceAuthenticationRequest() : base("DeviceAuthenticationRequest")
		{
		}
	}
}
