// Stand-in for the GameSparks SDK's ChangeUserDetailsResponse: the answer's fields (see GSTypedResponse).
namespace GameSparks.Api.Responses
{
	public class ChangeUserDetailsResponse : GSTypedResponse
	{
	}
}
