using DeltaDNA;
using GameSparks.Api;
using UnityEngine;
using GameSparks.Api.Messages;
using GameSparks.RT;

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
