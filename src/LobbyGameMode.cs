/// <summary>
/// The mode picked in the lobby; LevelLoader.StartGame keeps it for the level.
/// </summary>
public static class LobbyGameMode
{
    public static GameMode Mode { get; set; }
}
