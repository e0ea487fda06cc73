using UnityEngine;
using ControlTypes;

/// <summary>
/// A, D, W and S fly, the mouse aims and fires (for a pilot flying alone), E exits.
/// </summary>
public class KeyboardAndMouseHelicopterInput : RoleInputProcessor, HelicopterInput.Processor, KeyboardAndMouseProcessor
{
    public Vector2 Movement { get; private set; }
    public Vector2? RelativeAim { get { return null; } }
    public Vector2? AbsoluteAim { get; private set; }
    public bool Fire { get; private set; }
    public bool Exit { get; private set; }

    public override ProcessorStatus ProcessInput()
    {
        if (!Keyboard.AreKeyboardAndMouseAvailable())
            return ProcessorStatus.UNAVAILABLE;

        Movement = new Vector2(Keyboard.Horizontal, Keyboard.Vertical);
        Fire = Mouse.Fire;
        AbsoluteAim = Mouse.AbsoluteAim;
        Exit = Keyboard.ExitVehiclePressedThisFrame;

        // As for the character, a held mouse button counts only when nothing touches the screen.
        return Movement != Vector2.zero || (Fire && Input.touchCount == 0) || Exit || MouseCursorManager.MouseMovedLastFrame ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
    }
}
