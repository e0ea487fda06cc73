// Stand-in for Google Play Games' SavedGameRequestStatus: how a saved-game request ended.
namespace GooglePlayGames.BasicApi.SavedGame
{
	public enum SavedGameRequestStatus { Success = 1 }
}
