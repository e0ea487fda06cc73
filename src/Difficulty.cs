/// <summary>
/// The difficulty levels that LobbyDifficulty.DifficultyLevel cycles through and LevelLoader.Difficulty
/// holds in the level; DifficultyDisplay names them in this order.
/// </summary>
public static class Difficulty
{
    public const int Beginner = -1;
    public const int Regular = 0;
    public const int Expert = 1;
}
