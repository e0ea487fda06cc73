/*
 * Publishes the passenger's exit request from the current processor.
 */
using UnityEngine;

public class PassengerInput : RoleInput<PassengerInput.Processor>
{
    public bool Exit { get; private set; }

    public interface Processor
    {
        bool Exit { get; }
    }

    /// <summary>
    /// Runs only on the owning client, so elsewhere Exit keeps its last value, which starts as
    /// false.
    /// </summary>
    protected override void OwnerOnlyUpdate()
    {
        if (currentProcessor != null)
            Exit = currentProcessor.Exit;
        else
            Exit = false;
    }
}
