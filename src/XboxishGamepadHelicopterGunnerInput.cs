/*
 * Each ProcessGamepadInput call refreshes Fire, RelativeAim and Exit from the gamepad through the
 * helpers of XboxishGamepadCharacterInput, which write Fire and RelativeAim through the delegates
 * made in Awake; AbsoluteAim is always null.
 */
using System;
using UnityEngine;

/// <summary>
/// The right stick aims, the right trigger fires, A exits.
/// </summary>
public class XboxishGamepadHelicopterGunnerInput : ControlTypes.XboxishGamepadProcessor, HelicopterGunnerInput.Processor
{
    public Vector2? RelativeAim { get; private set; }
    public Vector2? AbsoluteAim { get { return null; } }
    public bool Fire { get; private set; }
    public bool Exit { get; private set; }

    XboxishGamepadCharacterInput.FireTrigger fireTrigger;
    Action<bool> setFire;
    Action<Vector2?> setRelativeAim;

    void Awake()
    {
        // RelativeAim is (1, 0) until input changes it.
        RelativeAim = Vector2.right;
        setFire = delegate(bool x) { Fire = x; };
        setRelativeAim = delegate(Vector2? x) { RelativeAim = x; };
    }

    public override void ProcessGamepadInput()
    {
        fireTrigger.Set(setFire, gamepad);
        XboxishGamepadCharacterInput.SetRelativeAim(setRelativeAim, gamepad);
        Exit = XboxishGamepadCharacterInput.EnterOrExitVehiclePressedThisFrame(gamepad);
    }
}
