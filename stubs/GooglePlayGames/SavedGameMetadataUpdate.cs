// Stand-in for Google Play Games' saved-game metadata change, built with its Builder.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public struct SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }

		public struct Builder
		{
			private string m_description;

			public Builder WithUpdatedDescription(string description)
			{
				m_description = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate { UpdatedDescription = m_description };
			}
		}
	}
}
