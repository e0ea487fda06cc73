using UnityEngine;
using ControlTypes;

/// <summary>
/// The mouse aims and fires, E exits.
/// </summary>
public class KeyboardAndMouseHelicopterGunnerInput : RoleInputProcessor, HelicopterGunnerInput.Processor, KeyboardAndMouseProcessor
{
    public Vector2? RelativeAim { get { return null; } }
    public Vector2? AbsoluteAim { get; private set; }
    public bool Fire { get; private set; }
    public bool Exit { get; private set; }

    public override ProcessorStatus ProcessInput()
    {
        if (!Keyboard.AreKeyboardAndMouseAvailable())
            return ProcessorStatus.UNAVAILABLE;

        Fire = Mouse.Fire;
        AbsoluteAim = Mouse.AbsoluteAim;
        Exit = Keyboard.ExitVehiclePressedThisFrame;

        // As for the character, a held mouse button counts only when nothing touches the screen.
        return (Fire && Input.touchCount == 0) || Exit || MouseCursorManager.MouseMovedLastFrame ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
    }
}
