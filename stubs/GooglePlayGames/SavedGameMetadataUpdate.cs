// Stand-in for Google Play Games' SavedGameMetadataUpdate: the changes to a saved game's metadata, made by its Builder.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public struct SavedGameMetadataUpdate
	{
		public string UpdatedDescription { get; private set; }

		public struct Builder
		{
			private string description;

			public Builder WithUpdatedDescription(string description)
			{
				this.description = description;
				return this;
			}

			public SavedGameMetadataUpdate Build()
			{
				return new SavedGameMetadataUpdate { UpdatedDescription = description };
			}
		}
	}
}
