/// <summary>
/// Sometimes we need to know where a player's name came from
/// </summary>
public enum SocialNameType {
	/// <summary>
	/// PlayerEntered is 0 and is the default source.
	/// </summary>
	PlayerEntered,
	GameCenter,
	Facebook,
	Google
};
