// Stand-in for the GameSparks SDK's LeaderboardDataResponse: the answer's fields (see GSTypedResponse).
using System.Collections.Generic;

namespace GameSparks.Api.Responses
{
	public class LeaderboardDataResponse : GSTypedResponse
	{
		/// <summary>
		/// The entries of the board, or null when the answer holds none.
		/// </summary>
		public List<LeaderboardEntry> Data
		{
			get { return LeaderboardEntry.ListFrom(BaseData); }
		}
	}
}
