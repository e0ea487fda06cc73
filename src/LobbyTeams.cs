using System.Collections.ObjectModel;

/// <summary>
/// The two teams of team versus: player p is in team p % 2, so team 0 holds players 0 and 2 and team 1
/// players 1 and 3.
/// </summary>
public static class LobbyTeams
{
    private static ReadOnlyCollection<int>[] teams = new[]
    {
        new ReadOnlyCollection<int>(new[] { 0, 2 }),
        new ReadOnlyCollection<int>(new[] { 1, 3 }),
    };

    public static int TeamIndexForPlayer(int playerIndex)
    {
        return playerIndex % 2;
    }

    /// <summary>
    /// Every slot of the team, in slot order, whether or not a player uses it.
    /// </summary>
    public static ReadOnlyCollection<int> GetTeam(int teamIndex)
    {
        return teams[teamIndex];
    }

    /// <summary>
    /// The place of the player when team 0 is listed before team 1: players 0, 2, 1, 3 get 0, 1, 2, 3.
    /// </summary>
    public static int GetPlayerPositionWhenGroupedByTeams(int playerIndex)
    {
        int teamIndex = TeamIndexForPlayer(playerIndex);
        return teamIndex * teams[0].Count + teams[teamIndex].IndexOf(playerIndex);
    }
}
