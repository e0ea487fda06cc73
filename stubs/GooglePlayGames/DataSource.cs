// Stand-in for Google Play Games' DataSource: where a saved game is read from.
namespace GooglePlayGames.BasicApi
{
	public enum DataSource { ReadCacheOrNetwork }
}
