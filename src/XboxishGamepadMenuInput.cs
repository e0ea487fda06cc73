/*
 * Maps gamepad presses to menu flags: Start both activates and dismisses, while B or Back only
 * dismisses. Each flag is true only on the frame the button goes down.
 */
using UnityEngine;
using ControlTypes;

public class XboxishGamepadMenuInput : XboxishGamepadProcessor, MenuInput.Processor
{
    public bool Activate { get; private set; }
    public bool Dismiss { get; private set; }

    public override void ProcessGamepadInput()
    {
        Activate = gamepad.StartPressedThisFrame;
        Dismiss = gamepad.BPressedThisFrame || gamepad.BackPressedThisFrame || gamepad.StartPressedThisFrame;
    }
}
