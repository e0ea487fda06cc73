/// <summary>
/// The difficulty picked in the lobby, from Difficulty.Beginner to Difficulty.Expert; LevelLoader.StartGame
/// keeps it for the level.
/// </summary>
public static class LobbyDifficulty
{
    public static int DifficultyLevel { get; set; }
}
