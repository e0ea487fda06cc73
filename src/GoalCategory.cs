/// <summary>
/// A group of goals; GoalsDisplay shows one category, chosen by its ID.
/// </summary>
public class GoalCategory
{
    public string ID { get; private set; }

    public GoalCategory(string id)
    {
        ID = id;
    }
}
