// Stand-in for Google Play Games' saved-game handle; no saved game is ever opened here.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public interface ISavedGameMetadata
	{
	}
}
