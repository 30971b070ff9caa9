// Stand-in for the GameSparks SDK's RegistrationResponse: the answer's fields (see GSTypedResponse).
namespace GameSparks.Api.Responses
{
	public class RegistrationResponse : GSTypedResponse
	{
	}
}
