/// <summary>
/// Marks a component that only the server keeps; RemoveOwnerAndServerOnlyParts removes it on clients.
/// </summary>
public interface ServerOnly {}
