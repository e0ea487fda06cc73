/*
 * Exposes menu Activate and Dismiss from whichever processor RoleInput picked this frame, and
 * keeps a static registry of enabled menu inputs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ControlTypes;

public class MenuInput : RoleInput<MenuInput.Processor>
{
    public interface Processor
    {
        bool Activate { get; }
        bool Dismiss { get; }
    }

    private static List<MenuInput> all = new List<MenuInput>(4);
    public static ReadOnlyCollection<MenuInput> All { get; private set; }
    /// <summary>
    /// All is a read-only view over the live list, so it reflects later OnEnable and OnDisable
    /// calls without being rebuilt.
    /// </summary>
    static MenuInput() { All = all.AsReadOnly(); }

    /// <summary>
    /// Marks the role as used from the start, so RoleInput.Update selects processors for menus
    /// immediately.
    /// </summary>
    void Awake() { SetUsed(true); }
    void OnEnable() { all.Add(this); }
    void OnDisable() { all.Remove(this); }

    /// <summary>
    /// With no current processor, both flags read false.
    /// </summary>
    public bool Activate { get { return currentProcessor == null ? false : currentProcessor.Activate; } }
    public bool Dismiss { get { return currentProcessor == null ? false : currentProcessor.Dismiss; } }
}
