// Stand-in for Google Play Games' choice of how two versions of a saved game are reconciled.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy
	{
		UseUnmerged
	}
}
