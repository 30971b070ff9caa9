// Stand-in for the GameSparks SDK's leaderboard entry: one player's line on a board, as the leaderboard answers hold them.
using System.Collections.Generic;
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class LeaderboardEntry : GSData
	{
		public LeaderboardEntry(IDictionary<string, object> data) : base(data)
		{
		}

		public string UserId
		{
			get { return GetString("userId"); }
		}

		public string UserName
		{
			get { return GetString("userName"); }
		}

		public long? Rank
		{
			get { return GetNumber("rank"); }
		}

		public long? GetNumberValue(string key)
		{
			return GetNumber(key);
		}

		/// <summary>
		/// The entries under "data" in a leaderboard answer, or null when it has none.
		/// </summary>
		internal static List<LeaderboardEntry> ListFrom(GSData answer)
		{
			List<GSData> entries = answer.GetGSDataList("data");
			return entries == null ? null : entries.ConvertAll(entry => new LeaderboardEntry(entry.BaseData));
		}
	}
}
