using UnityEngine;
using System.Collections.Generic;
using ControlTypes;

// Comparator to order processors by input method; the first one after sorting is preferred.
// Have oodles of fun adding classes to this list whenever
// a new KeyboardAndMouseProcessor corner case opens up.
// Ooooooodles.
internal static class ProcessorPrioritizer
{
    /// <summary>
    /// Array order is the priority. A processor that matches none of these types makes Compare
    /// throw NotSupportedException.
    /// </summary>
    private static System.Type[] methods = new System.Type[]
    {
        // First element is preferred, last is least preferred.
        typeof(XboxishGamepadProcessor),
        typeof(KeyboardAndMouseProcessor),
        typeof(TouchProcessor)
    };
    private static int IndexOf(RoleInputProcessor p)
    {
        for (int i = 0; i < methods.Length; ++i)
            if (methods[i].IsInstanceOfType(p)) return i;
        throw new System.NotSupportedException(p.GetType() + " doesn't implement an input method in the priority list.");
    }
    /// <summary>
    /// Negative when a has higher priority. For example, a gamepad (0) against touch (2) gives -2,
    /// so the gamepad sorts first.
    /// </summary>
    public static int Compare(RoleInputProcessor a, RoleInputProcessor b)
    { return IndexOf(a) - IndexOf(b); }
}

/// <summary>
/// Decides which RoleInputProcessors to use every frame. There can only be one
/// PlayerControls instance per role per player.
/// </summary>
public abstract class RoleInput<T> : MonoBehaviour where T : class
{
    /// <summary>
    /// List order matters: the first ACTIVE processor wins, and the loop stops there.
    /// </summary>
    private List<T> processors = new List<T>();
    private List<RoleInputProcessor> idleProcessors = new List<RoleInputProcessor>();
    private bool ownedByThisClient, inUse;

    protected T currentProcessor;

    public void AddProcessor(T p)
    {
        processors.Add(p);
    }

    /// <summary>
    /// Engaging or disengaging follows the current processor. If there is none, nothing is notified
    /// until one is selected.
    /// </summary>
    public void SetUsed(bool inUse)
    {
        this.inUse = inUse;

        if (currentProcessor != null)
        {
            (currentProcessor as RoleInputProcessor).SetEngaged(inUse);
        }
    }

    void Start()
    {
        NetworkView network = GetComponent<NetworkView>();
        // Offline play, or an object without a NetworkView, counts as owned locally.
        ownedByThisClient = NetworkUtility.Offline || network == null || network.isMine;
    }

    void Update()
    {
        if (!inUse)
            return;
        // With no processors registered, any engaged processor is released and the current
        // processor is cleared.
        if (processors.Count == 0)
        {
            if (currentProcessor != null)
                (currentProcessor as RoleInputProcessor).SetEngaged(false);
            currentProcessor = null;
            return;
        }

        // Kept so that a change of processor can be detected below and SetEngaged called once per
        // switch.
        T lastProcessor = currentProcessor;
        idleProcessors.Clear();

        for (int i = 0, len = processors.Count; i < len; ++i)
        {
            T processor = processors[i];
            RoleInputProcessor processorMB = processor as RoleInputProcessor;

            ProcessorStatus status = processorMB.ProcessInput();
            if (status == ProcessorStatus.ACTIVE)
            {
                currentProcessor = processor;
                break;
            }
            else if (status == ProcessorStatus.UNAVAILABLE)
            {
                // Only an UNAVAILABLE processor loses its current status. An idle current
                // processor is kept, so input does not jump to a higher-priority idle device.
                if (currentProcessor == processor)
                    currentProcessor = null;
            }
            else if (status == ProcessorStatus.IDLE)
            {
                idleProcessors.Add(processorMB);
            }
        }

        // If we didn't find an active processor, find an idle
        // one and make it this frame's current processor.
        if (currentProcessor == null && idleProcessors.Count > 0)
        {
            idleProcessors.Sort(ProcessorPrioritizer.Compare);
            currentProcessor = idleProcessors[0] as T;
        }

        // The old processor is disengaged before the new one is engaged, so shared touch controls
        // end up in the new processor's state.
        if (currentProcessor != lastProcessor)
        {
            if (lastProcessor != null)
                (lastProcessor as RoleInputProcessor).SetEngaged(false);
            if (currentProcessor != null)
                (currentProcessor as RoleInputProcessor).SetEngaged(true);
        }

        // Asked for every frame keyboard and mouse is current, not only on frames when it is
        // active.
        if (currentProcessor is KeyboardAndMouseProcessor)
            MouseCursorManager.NeedMouseThisFrame();

        if (ownedByThisClient)
            OwnerOnlyUpdate();
    }

    protected virtual void OwnerOnlyUpdate() {}

    /// <summary>
    /// Disengaging on destroy hides any touch controls this role had shown.
    /// </summary>
    void OnDestroy()
    {
        if (currentProcessor != null)
            (currentProcessor as RoleInputProcessor).SetEngaged(false);
    }
}
