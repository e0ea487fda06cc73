using System;
using UnityEngine;

/// <summary>
/// The left stick flies, the right stick aims and the right trigger fires (for a pilot flying
/// alone), A exits.
/// </summary>
public class XboxishGamepadHelicopterInput : ControlTypes.XboxishGamepadProcessor, HelicopterInput.Processor
{
    public Vector2 Movement { get; private set; }
    public Vector2? RelativeAim { get; private set; }
    public Vector2? AbsoluteAim { get { return null; } }
    public bool Fire { get; private set; }
    public bool Exit { get; private set; }

    XboxishGamepadCharacterInput.FireTrigger fireTrigger;
    Action<bool> setFire;
    Action<Vector2?> setRelativeAim;

    void Awake()
    {
        RelativeAim = Vector2.right;
        setFire = delegate(bool x) { Fire = x; };
        setRelativeAim = delegate(Vector2? x) { RelativeAim = x; };
    }

    public override void ProcessGamepadInput()
    {
        // The stick reports down as positive, so y is flipped to make up positive.
        Vector2 leftStick = gamepad.LeftStick;
        Movement = new Vector2(XboxishGamepadCarInput.DeadzoneClampAndScale(leftStick.x, XboxishGamepad.StickDeadzone),
            -XboxishGamepadCarInput.DeadzoneClampAndScale(leftStick.y, XboxishGamepad.StickDeadzone));

        fireTrigger.Set(setFire, gamepad);
        XboxishGamepadCharacterInput.SetRelativeAim(setRelativeAim, gamepad);
        Exit = XboxishGamepadCharacterInput.EnterOrExitVehiclePressedThisFrame(gamepad);
    }
}
