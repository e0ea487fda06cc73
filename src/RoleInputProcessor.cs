using UnityEngine;
using ControlTypes;

/// <summary>
/// A processor of input for a RoleInput. Gets its own MonoBehaviour because a machine may have
/// more than one of the same type of processor (e.g. walking character has lots of controllers on it,
/// even if it's only in one person's hands).
/// </summary>
public abstract class RoleInputProcessor : MonoBehaviour
{
    /// <summary>
    /// Called every frame the owning RoleInput is in use, and at most once per frame. Processors
    /// after the first ACTIVE one in the list are not polled that frame.
    /// </summary>
    public abstract ProcessorStatus ProcessInput();
    /// <summary>
    /// Gets called when a RoleInput starts using this processor for input, or when it
    /// stops using this processor for input.
    /// </summary>
    public virtual void SetEngaged(bool engaged) {}
}
