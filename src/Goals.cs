using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The goals that the game reports and each player's progress in them, saved through DataManager.
/// One instance, on the permanent system.
/// </summary>
public class Goals : MonoBehaviour
{
    const int GOAL_DATA_VERSION = 1;

    static readonly GoalCategory vehicles = new GoalCategory("vehicles");
    static readonly GoalCategory levels = new GoalCategory("levels");

    static readonly GoalSpec[] goals = new GoalSpec[]
    {
        new GoalSpec("rover 720", vehicles, "Rover 720", "Land the rover upright after two full flips."),
        new GoalSpec("rover 1440", vehicles, "Rover 1440", "Land the rover upright after four full flips."),
        new GoalSpec("office all destroyed", levels, "Demolition", "Destroy everything in Headquarters."),
    };

    public static Goals Instance { get; private set; }

    /// <summary>
    /// The lobby's campaign levels; a goal reported with levels is done once it is done in this
    /// many.
    /// </summary>
    public static int CampaignLevelCount
    {
        get { return LobbyLevelSelect.GetLevels(GameMode.Campaign).Count; }
    }

    /// <summary>
    /// Per player, the goals reported done, by goal ID; goals not started are not stored.
    /// </summary>
    Dictionary<PlayerID, Dictionary<string, GoalProgress>> progress = new Dictionary<PlayerID, Dictionary<string, GoalProgress>>();

    void Awake()
    {
        Instance = this;
    }

    public IEnumerable<GoalSpec> GetGoals()
    {
        return goals;
    }

    public int GetTotalGoalCount()
    {
        return goals.Length;
    }

    public GoalProgress GetProgress(PlayerID player, GoalSpec goal)
    {
        Dictionary<string, GoalProgress> playerProgress;
        GoalProgress goalProgress;
        if (progress.TryGetValue(player, out playerProgress) && playerProgress.TryGetValue(goal.ID, out goalProgress))
            return goalProgress;
        return GoalProgress.NotStarted;
    }

    public int GetPlayerGoalDoneCount(PlayerID player)
    {
        Dictionary<string, GoalProgress> playerProgress;
        if (!progress.TryGetValue(player, out playerProgress))
            return 0;
        return playerProgress.Values.Count(goalProgress => goalProgress.IsDone);
    }

    /// <summary>
    /// Marks the goal done for the player in that slot; with a level, done in that level only.
    /// Saves when anything changed.
    /// </summary>
    public void GoalDone(int playerIndex, string goalID, string level = null)
    {
        var player = PlayerSlotAssignments.SlotPlayerID(playerIndex);
        Dictionary<string, GoalProgress> playerProgress;
        if (!progress.TryGetValue(player, out playerProgress))
            progress[player] = playerProgress = new Dictionary<string, GoalProgress>();

        GoalProgress goalProgress;
        playerProgress.TryGetValue(goalID, out goalProgress);
        if (goalProgress != null && goalProgress.IsDone)
            return;

        if (level == null)
        {
            playerProgress[goalID] = GoalProgress.Done;
        }
        else
        {
            var allLevelProgress = goalProgress as AllLevelGoalProgress;
            if (allLevelProgress == null)
                playerProgress[goalID] = allLevelProgress = new AllLevelGoalProgress();
            if (!allLevelProgress.LevelDone(level))
                return;
        }

        DataManager.SaveGoals();
    }

    public void Serialize(BinaryWriter w)
    {
        // The layout is version, player count, then per player the id, goal count and per goal
        // the goal ID and its level count (-1 when done without levels) and levels. Deserialize
        // reads the same order.
        w.Write(GOAL_DATA_VERSION);
        w.Write(progress.Count);

        foreach (var playerProgress in progress)
        {
            playerProgress.Key.Serialize(w);
            w.Write(playerProgress.Value.Count);

            foreach (var goalProgress in playerProgress.Value)
            {
                w.Write(goalProgress.Key);
                var allLevelProgress = goalProgress.Value as AllLevelGoalProgress;
                if (allLevelProgress == null)
                {
                    w.Write(-1);
                    continue;
                }
                w.Write(allLevelProgress.GetLevelDoneCount());
                foreach (var level in allLevelProgress.LevelsDone)
                    w.Write(level);
            }
        }
    }

    public void Deserialize(BinaryReader r)
    {
        int version = r.ReadInt32();
        // Data with another version is skipped, and the current progress is kept.
        if (version != GOAL_DATA_VERSION)
        {
            return;
        }

        int playerCount = r.ReadInt32();
        progress.Clear();

        for (int i = 0; i < playerCount; i++)
        {
            var playerProgress = progress[PlayerID.Deserialize(r)] = new Dictionary<string, GoalProgress>();
            int goalCount = r.ReadInt32();

            for (int j = 0; j < goalCount; j++)
            {
                string goalID = r.ReadString();
                int levelCount = r.ReadInt32();
                if (levelCount < 0)
                {
                    playerProgress[goalID] = GoalProgress.Done;
                    continue;
                }
                var allLevelProgress = new AllLevelGoalProgress();
                for (int k = 0; k < levelCount; k++)
                    allLevelProgress.LevelDone(r.ReadString());
                playerProgress[goalID] = allLevelProgress;
            }
        }
    }
}
