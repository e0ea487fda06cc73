// Stand-in for Google Play Games' ConflictResolutionStrategy: which version of a conflicting saved game wins.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum ConflictResolutionStrategy { UseUnmerged }
}
