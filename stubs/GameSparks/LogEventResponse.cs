// Stand-in for the GameSparks SDK's LogEventResponse: the answer's fields (see GSTypedResponse).
namespace GameSparks.Api.Responses
{
	public class LogEventResponse : GSTypedResponse
	{
	}
}
