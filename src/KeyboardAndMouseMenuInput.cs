/*
 * Supplies menu input from the keyboard and mouse, reporting activity whenever Escape goes down or
 * the mouse moved in the previous frame.
 */
using UnityEngine;
using ControlTypes;

public class KeyboardAndMouseMenuInput : RoleInputProcessor, MenuInput.Processor, KeyboardAndMouseProcessor
{
    public bool Activate { get; private set; }
    public bool Dismiss { get; private set; }

    public override ProcessorStatus ProcessInput()
    {
        if (!Keyboard.AreKeyboardAndMouseAvailable())
            return ProcessorStatus.UNAVAILABLE;

        // GetKeyDown is true only on the frame Escape goes down, so both flags read true on that
        // same frame.
        Activate = Input.GetKeyDown(KeyCode.Escape);
        Dismiss = Input.GetKeyDown(KeyCode.Escape);

        return Activate || Dismiss || MouseCursorManager.MouseMovedLastFrame ? ProcessorStatus.ACTIVE : ProcessorStatus.IDLE;
    }
}
