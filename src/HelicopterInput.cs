using UnityEngine;

/// <summary>
/// Pilot input: Movement (each axis -1 to 1, y up) and Exit. The pilot also aims and fires when
/// flying alone, so this is a ProjectileLauncherInput too.
/// </summary>
public class HelicopterInput : RoleInput<HelicopterInput.Processor>, ProjectileLauncherInput
{
    public Vector2 Movement { get; private set; }
    public bool Fire { get; private set; }
    public bool Exit { get; private set; }

    Vector2? relativeAim = null;
    Vector2? absoluteAim = null;

    public interface Processor
    {
        Vector2 Movement { get; }
        Vector2? RelativeAim { get; }
        Vector2? AbsoluteAim { get; }
        bool Fire { get; }
        bool Exit { get; }
    }

    public Vector2 RelativeAim(Vector2 origin)
    {
        return CharacterInput.RelativeAim(relativeAim, absoluteAim, origin);
    }

    protected override void OwnerOnlyUpdate()
    {
        if (currentProcessor != null)
        {
            Movement = currentProcessor.Movement;
            Fire = currentProcessor.Fire;
            Exit = currentProcessor.Exit;
            relativeAim = currentProcessor.RelativeAim;
            absoluteAim = currentProcessor.AbsoluteAim;
        }
        else // Clear input; nobody is flying
        {
            Movement = Vector2.zero;
            Fire = false;
            Exit = false;
            relativeAim = null;
            absoluteAim = null;
        }
    }
}
