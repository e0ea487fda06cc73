/// <summary>
/// A goal as the code reports it (ID, the name passed to Goals.GoalDone) and as the goals list
/// shows it.
/// </summary>
public class GoalSpec
{
    public string ID { get; private set; }
    public GoalCategory Category { get; private set; }
    public string DisplayName { get; private set; }
    public string Description { get; private set; }

    public GoalSpec(string id, GoalCategory category, string displayName, string description)
    {
        ID = id;
        Category = category;
        DisplayName = displayName;
        Description = description;
    }
}
