/// <summary>
/// A processor of which the permanent system holds one instance per device slot, told apart by
/// InstanceIndex (MultipleInstanceRoleInputSpawner sets 0 to 10).
/// </summary>
public interface MultipleInstanceProcessor
{
    int InstanceIndex { get; set; }
}
