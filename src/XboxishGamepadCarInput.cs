/*
 * Maps a gamepad to car input: right minus left trigger gives speed, left stick x gives turning
 * and A gives exit.
 */
using UnityEngine;

public class XboxishGamepadCarInput : ControlTypes.XboxishGamepadProcessor, CarInput.Processor
{
    public float DesiredSpeed { get; private set; }
    public float ClockwiseRotation { get; private set; }
    public bool Exit { get; private set; }

    public override void ProcessGamepadInput()
    {
        DesiredSpeed = DeadzoneClampAndScale(gamepad.RT, 0.1f) - DeadzoneClampAndScale(gamepad.LT, 0.1f);

        ClockwiseRotation = DeadzoneClampAndScale(gamepad.LeftStick.x, XboxishGamepad.StickDeadzone);

        Exit = XboxishGamepadCharacterInput.EnterOrExitVehiclePressedThisFrame(gamepad);
    }

    public static float DeadzoneClampAndScale(float value, float deadzone)
    {
        if (Mathf.Abs(value) < deadzone)
            return 0;

        // Removes the deadzone and rescales to the full range: 0.6 with deadzone 0.2 gives 0.5,
        // -0.6 gives -0.5, 1 stays 1.
        return (value - Mathf.Sign(value) * deadzone) / (1 - deadzone);
    }
}
