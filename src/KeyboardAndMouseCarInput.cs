using UnityEngine;
using ControlTypes;

/// <summary>
/// W drives forwards and S backwards, D rotates clockwise and A anticlockwise, E exits.
/// </summary>
public class KeyboardAndMouseCarInput : RoleInputProcessor, CarInput.Processor, KeyboardAndMouseProcessor
{
    public float DesiredSpeed { get; private set; }
    public float ClockwiseRotation { get; private set; }
    public bool Exit { get; private set; }

    public override ProcessorStatus ProcessInput()
    {
        if (!Keyboard.AreKeyboardAndMouseAvailable())
            return ProcessorStatus.UNAVAILABLE;

        DesiredSpeed = Keyboard.Vertical;
        ClockwiseRotation = Keyboard.Horizontal;
        Exit = Keyboard.ExitVehiclePressedThisFrame;

        return DesiredSpeed != 0 || ClockwiseRotation != 0 || Exit ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
    }
}
