/*
 * Copies the driving values from the current processor into its own properties on each owner-only
 * update, and resets them to zero and false when no processor is set, so readers never keep the
 * last driver's input.
 */
using UnityEngine;

/// <summary>
/// Driving input: DesiredSpeed (-1 reverse to 1 forward), ClockwiseRotation (-1 to 1) and Exit.
/// </summary>
public class CarInput : RoleInput<CarInput.Processor>
{
    public float DesiredSpeed { get; private set; }
    public float ClockwiseRotation { get; private set; }
    public bool Exit { get; private set; }

    /// <summary>
    /// Implemented by each control type that can drive; OwnerOnlyUpdate reads all three values
    /// together.
    /// </summary>
    public interface Processor
    {
        float DesiredSpeed { get; }
        float ClockwiseRotation { get; }
        bool Exit { get; }
    }

    protected override void OwnerOnlyUpdate()
    {
        if (currentProcessor != null)
        {
            DesiredSpeed = currentProcessor.DesiredSpeed;
            ClockwiseRotation = currentProcessor.ClockwiseRotation;
            Exit = currentProcessor.Exit;
        }
        else // Clear input; nobody is driving
        {
            DesiredSpeed = 0;
            ClockwiseRotation = 0;
            Exit = false;
        }
    }
}
