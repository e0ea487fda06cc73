/*
 * Reports a passenger exit on the frames the shared enter-or-exit vehicle check fires for this
 * gamepad.
 */
using UnityEngine;
using ControlTypes;

public class XboxishGamepadPassengerInput : XboxishGamepadProcessor, PassengerInput.Processor
{
    public bool Exit { get; private set; }

    public override void ProcessGamepadInput()
    {
        Exit = XboxishGamepadCharacterInput.EnterOrExitVehiclePressedThisFrame(gamepad);
    }
}
