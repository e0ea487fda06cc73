using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

/// <summary>
/// The control types (names of the ControlTypes interfaces, e.g. "KeyboardAndMouseProcessor") used
/// by the players of every peer, reported on the server or offline once a level has loaded
/// everywhere.
/// </summary>
public static class AllClientControlTypes {
    public static event Action<ReadOnlyCollection<string>> AllControlTypesReported;

    /// <summary>
    /// The control types of this peer's players.
    /// </summary>
    public static IEnumerable<string> Local() {
        for (int playerIndex = 0; playerIndex < 4; playerIndex++)
            foreach (var entry in ControlAssignment.ControlTypesForPlayer(playerIndex))
                yield return entry.Type.Name;
    }

    /// <summary>
    /// Raised once a level, each type named once. The handlers belong to that level's objects, so
    /// they are dropped with it and the next level's objects subscribe afresh.
    /// </summary>
    public static void Report(IEnumerable<string> controlTypes) {
        var handlers = AllControlTypesReported;
        AllControlTypesReported = null;
        if (handlers != null)
            handlers(controlTypes.Distinct().ToList().AsReadOnly());
    }
}
