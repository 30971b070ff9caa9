// Stand-in for Google Play Games' saved-game service: no player is signed in, so every open, read and commit fails.
using System;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames.BasicApi.SavedGame
{
	public class SavedGameClient
	{
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			callback(SavedGameRequestStatus.AuthenticationError, null);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			completedCallback(SavedGameRequestStatus.AuthenticationError, null);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			callback(SavedGameRequestStatus.AuthenticationError, null);
		}

		/// <summary>
		/// Nothing is saved, so there is nothing to delete.
		/// </summary>
		public void Delete(ISavedGameMetadata metadata)
		{
		}
	}
}
