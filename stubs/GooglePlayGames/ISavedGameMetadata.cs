// Stand-in for Google Play Games' ISavedGameMetadata: an opened saved game (never made here).
namespace GooglePlayGames.BasicApi.SavedGame
{
	public interface ISavedGameMetadata
	{
	}
}
