// Stand-in for Google Play Games' saved-game request outcome.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus
	{
		Success,
		/// <summary>
		/// The player is not signed in.
		/// </summary>
		AuthenticationError
	}
}
