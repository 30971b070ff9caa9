// Stand-in for the GameSparks SDK's AroundMeLeaderboardRequest (see GSTypedRequest: answered with a timeout error).
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class AroundMeLeaderboardRequest : GSTypedRequest<AroundMeLeaderboardRequest, AroundMeLeaderboardResponse>
	{
		public AroundMeLeaderboardRequest() : base("AroundMeLeaderboardRequest")
		{
		}

		public AroundMeLeaderboardRequest SetLeaderboardShortCode(string value)
		{
			return Set("leaderboardShortCode", value);
		}

		public AroundMeLeaderboardRequest SetEntryCount(long value)
		{
			return Set("entryCount", value);
		}

		public AroundMeLeaderboardRequest SetIncludeLast(long value)
		{
			return Set("includeLast", value);
		}
	}
}
