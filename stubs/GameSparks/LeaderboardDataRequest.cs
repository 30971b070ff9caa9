// Stand-in for the GameSparks SDK's LeaderboardDataRequest (see GSTypedRequest: answered with a timeout error).
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
	public class LeaderboardDataRequest : GSTypedRequest<LeaderboardDataRequest, LeaderboardDataResponse>
	{
		public LeaderboardDataRequest() : base("LeaderboardDataRequest")
		{
		}

		public LeaderboardDataRequest SetLeaderboardShortCode(string value)
		{
			return Set("leaderboardShortCode", value);
		}

		public LeaderboardDataRequest SetEntryCount(long value)
		{
			return Set("entryCount", value);
		}

		public LeaderboardDataRequest SetIncludeLast(long value)
		{
			return Set("includeLast", value);
		}

		public LeaderboardDataRequest SetFriendIds(List<string> value)
		{
			return Set("friendIds", value);
		}

		public LeaderboardDataRequest SetSocial(bool value)
		{
			return Set("social", value);
		}
	}
}
