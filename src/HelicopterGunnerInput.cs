/*
 * Each owner update copies Fire, Exit and both nullable aims from the current processor, or resets
 * them all when there is none, so no fire or aim outlives its processor; RelativeAim passes the
 * stored aims and an origin to CharacterInput.RelativeAim.
 */
using UnityEngine;

/// <summary>
/// Gunner input, also used for cannons and car guns: aim, Fire and Exit.
/// </summary>
public class HelicopterGunnerInput : RoleInput<HelicopterGunnerInput.Processor>, ProjectileLauncherInput
{
    public bool Fire { get; private set; }
    public bool Exit { get; private set; }

    /// <summary>
    /// Null when the processor gives no aim of that kind; the mouse processor's RelativeAim always
    /// is.
    /// </summary>
    Vector2? relativeAim = null;
    Vector2? absoluteAim = null;

    public interface Processor
    {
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
            Fire = currentProcessor.Fire;
            Exit = currentProcessor.Exit;
            relativeAim = currentProcessor.RelativeAim;
            absoluteAim = currentProcessor.AbsoluteAim;
        }
        else // Clear input; nobody is aiming
        {
            Fire = false;
            Exit = false;
            relativeAim = null;
            absoluteAim = null;
        }
    }
}
