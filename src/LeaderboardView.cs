using DeltaDNA;
using UnityEngine;

/// <summary>
/// Different views of the leaderboard
/// </summary>
public enum LeaderboardView
{
	Friends,
	Global,
  MyScore,
	/// <summary>
	/// Default is last. It is not 0, so default(LeaderboardView) is Friends.
	/// </summary>
	Default
}
