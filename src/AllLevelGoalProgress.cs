using System.Collections.Generic;

/// <summary>
/// Progress in a goal that counts per campaign level: started with its first level, done once it
/// is done in as many levels as the campaign has.
/// </summary>
public class AllLevelGoalProgress : GoalProgress
{
    private readonly HashSet<string> levelsDone = new HashSet<string>();

    public AllLevelGoalProgress() : base(false)
    {
    }

    public override bool IsStarted
    {
        get { return levelsDone.Count > 0; }
    }

    public override bool IsDone
    {
        get { return levelsDone.Count >= Goals.CampaignLevelCount; }
    }

    public IEnumerable<string> LevelsDone
    {
        get { return levelsDone; }
    }

    public int GetLevelDoneCount()
    {
        return levelsDone.Count;
    }

    /// <summary>
    /// False when the level was already done.
    /// </summary>
    public bool LevelDone(string level)
    {
        return levelsDone.Add(level);
    }
}
