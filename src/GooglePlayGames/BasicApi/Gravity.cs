namespace GooglePlayGames.BasicApi
{
	/// <summary>
	/// Describes valid values for the gravity flags when calling
	/// <see cref="GooglePlayGames.BasicApi.GooglePlayGamesPlatformConfiguration.SetGravityForPopups"/>.
	/// </summary>
	public enum Gravity
	{
		/// <summary>
		/// These values are platform gravity constants, not a sequence. Combine horizontal and
		/// vertical values with |, for example TOP | CENTER_HORIZONTAL = 49.
		/// </summary>
		TOP = 48,
		BOTTOM = 80,
		LEFT = 3,
		RIGHT = 5,
		CENTER_HORIZONTAL = 1
	}
}
