/*
 * Turns taps on an on-screen pause or menu button into menu Activate and Dismiss, and shows the
 * button that fits the session while the processor is engaged.
 */
using UnityEngine;
using ControlTypes;

public class TouchMenuInput : RoleInputProcessor, MenuInput.Processor, TouchProcessor
{
    /// <summary>
    /// Both buttons must be assigned before Start, which subscribes to their Pressed events.
    /// </summary>
    public Button pauseButton, menuButton;

    public bool Activate { get; private set; }
    public bool Dismiss { get; private set; }

    private bool pressedThisFrame, pressedLastFrame;

    void Start()
    {
        // The handlers only raise a flag, and ProcessInput reads and clears it each frame.
        pauseButton.Pressed += () => { pressedThisFrame = true; };
        menuButton.Pressed += () => { pressedThisFrame = true; };
    }

    public override ProcessorStatus ProcessInput()
    {
        // Only a rising edge counts. If presses arrive on two consecutive frames, only the first
        // frame sets the flags.
        bool enter = pressedThisFrame && !pressedLastFrame;

        Dismiss = enter;
        Activate = enter;

        pressedLastFrame = pressedThisFrame;
        pressedThisFrame = false;

        // The frame after a press reports ACTIVE. Otherwise the processor is IDLE when a
        // touchscreen is in use and UNAVAILABLE when it is not.
        return pressedLastFrame ? ProcessorStatus.ACTIVE : (Utility.UseTouchscreen ? ProcessorStatus.IDLE : ProcessorStatus.UNAVAILABLE);
    }

    public override void SetEngaged(bool engaged)
    {
        if (engaged)
        {
            // Offline sessions show the pause button and networked sessions show the menu button.
            if (NetworkUtility.Offline)
                pauseButton.gameObject.SetActive(true);
            else
                menuButton.gameObject.SetActive(true);
        }
        else
        {
            // Disengaging hides both buttons, whichever one was shown.
            pauseButton.gameObject.SetActive(false);
            menuButton.gameObject.SetActive(false);
        }
    }
}
