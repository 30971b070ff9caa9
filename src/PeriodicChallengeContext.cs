/// <summary>
/// The ongoing activity to which the periodic challenge we are currently in pertains
/// </summary>
public enum PeriodicChallengeContext {
	/// <summary>
	/// Multiplayer is 0, so an unset context reads as multiplayer.
	/// </summary>
	Multiplayer,
	Singleplayer
};
