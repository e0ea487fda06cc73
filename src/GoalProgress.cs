/// <summary>
/// A player's progress in one goal. A goal reported without a level is either not started or
/// done; one reported with levels has an AllLevelGoalProgress instead.
/// </summary>
public class GoalProgress
{
    public static readonly GoalProgress NotStarted = new GoalProgress(false);
    public static readonly GoalProgress Done = new GoalProgress(true);

    private readonly bool done;

    protected GoalProgress(bool done)
    {
        this.done = done;
    }

    public virtual bool IsStarted
    {
        get { return done; }
    }

    public virtual bool IsDone
    {
        get { return done; }
    }
}
