// Stand-in for Google Play Games' platform: nobody ever signs in, so there is no saved-game client (null).
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static readonly PlayGamesPlatform instance = new PlayGamesPlatform();

		public static PlayGamesPlatform Instance { get { return instance; } }

		public static PlayGamesPlatform Activate()
		{
			return instance;
		}

		public ISavedGameClient SavedGame { get { return null; } }
	}
}
