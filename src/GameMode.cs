/// <summary>
/// The mode chosen in the lobby (LobbyGameMode.Mode) and played in the level (LevelLoader.Mode).
/// </summary>
public enum GameMode
{
    // Co-operative play for 1-4 players, the only mode with a difficulty.
    Campaign,
    // Every player for themselves; needs 2 players.
    Versus,
    // Two teams (LobbyTeams); needs 3 players.
    TeamVersus,
}
