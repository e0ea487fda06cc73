/// <summary>
/// Marks a component that only the owner of its object keeps; RemoveOwnerAndServerOnlyParts removes it
/// on the other peers.
/// </summary>
public interface OwnerOnly {}
