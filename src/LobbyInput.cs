using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ControlTypes;

/// <summary>
/// Lobby input of one device. LobbyInputManager gives each lobby processor its own LobbyInput. The
/// moves and Select are true on the frame of a press only.
/// </summary>
public class LobbyInput : RoleInput<LobbyInput.Processor>
{
    public interface Processor
    {
        bool MoveUp { get; }
        bool MoveDown { get; }
        bool MoveLeft { get; }
        bool MoveRight { get; }
        bool Select { get; }
        bool Back { get; }
        bool AnythingPressed { get; }
        string Label { get; }
        PlayerID? PlayerID { get; }
    }

    /// <summary>
    /// Registry of every lobby input. Instances stay listed while their object is inactive, so
    /// LobbyInputManager can switch them back on and the control assignment can still be read in
    /// a level.
    /// </summary>
    private static List<LobbyInput> all = new List<LobbyInput>();
    public static ReadOnlyCollection<LobbyInput> All { get; private set; }
    static LobbyInput() { All = all.AsReadOnly(); }

    void Awake() { all.Add(this); }
    void OnDestroy() { all.Remove(this); }

    public static bool IsGamepadProcessor(Processor p)
    {
        return p is XboxishGamepadProcessor;
    }

    public static int AvailableGamepadCount()
    {
        return all.Count(input => input.IsAvailable() && IsGamepadProcessor(input.currentProcessor));
    }

    /// <summary>
    /// The processor is dropped as soon as it reports UNAVAILABLE, and kept while it is idle.
    /// </summary>
    public bool IsAvailable() { return currentProcessor != null; }

    public Processor CurrentProcessor { get { return currentProcessor; } }

    public bool MoveUp { get { return currentProcessor == null ? false : currentProcessor.MoveUp; } }
    public bool MoveDown { get { return currentProcessor == null ? false : currentProcessor.MoveDown; } }
    public bool MoveLeft { get { return currentProcessor == null ? false : currentProcessor.MoveLeft; } }
    public bool MoveRight { get { return currentProcessor == null ? false : currentProcessor.MoveRight; } }
    public bool Select { get { return currentProcessor == null ? false : currentProcessor.Select; } }
    public string Label { get { return currentProcessor == null ? null : currentProcessor.Label; } }
    public PlayerID? PlayerID { get { return currentProcessor == null ? null : currentProcessor.PlayerID; } }
}
