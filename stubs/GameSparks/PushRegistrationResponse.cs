// Stand-in for the GameSparks SDK's PushRegistrationResponse: the answer's fields (see GSTypedResponse).
namespace GameSparks.Api.Responses
{
	public class PushRegistrationResponse : GSTypedResponse
	{
	}
}
