/*
 * Supplies the passenger exit request from the keyboard. The processor is active only on the frame
 * the exit key was pressed and idle otherwise.
 */
using UnityEngine;
using ControlTypes;

public class KeyboardAndMousePassengerInput : RoleInputProcessor, PassengerInput.Processor, KeyboardAndMouseProcessor
{
    public bool Exit { get; private set; }

    public override ProcessorStatus ProcessInput()
    {
        if (!Keyboard.AreKeyboardAndMouseAvailable())
            return ProcessorStatus.UNAVAILABLE;

        Exit = Keyboard.ExitVehiclePressedThisFrame;

        return Exit ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
    }
}
