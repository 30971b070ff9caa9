// Stand-in for the GameSparks SDK's LogEventRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
	{
		public LogEventRequest() : base("LogEventRequest")
		{
		}

		public LogEventRequest SetEventKey(string value)
		{
			return Set("eventKey", value);
		}

		public LogEventRequest SetEventAttribute(string key, object value)
		{
			return Set(key, value);
		}
	}
}
