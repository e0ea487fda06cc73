/*
 * Lets a passenger exit through the shared touch controls. While engaged, it hides every shared
 * control part except the exit button and listens for its presses. ProcessInput hands each press
 * over as Exit for one frame.
 */
using UnityEngine;
using ControlTypes;

public class TouchPassengerInput : RoleInputProcessor, PassengerInput.Processor, TouchProcessor
{
    private Button exitVehicleButton;
    private bool exitVehicleButtonPressed;

    public bool Exit { get; private set; }

    void Start()
    {
        // The button is taken from the shared controls in Start, so SetEngaged needs Start to have
        // run first.
        exitVehicleButton = TouchCharacterInput.SharedControls.ExitVehicleButton;
    }

    public override ProcessorStatus ProcessInput()
    {
        // Consumes the press flag, so each press yields Exit for exactly one ProcessInput call.
        Exit = exitVehicleButtonPressed;
        exitVehicleButtonPressed = false;
        // Status comes from the shared touch-control check.
        return TouchCharacterInput.TouchProcessorStatus();
    }

    public override void SetEngaged(bool engaged)
    {
        // The shared control root is shown or hidden with engagement, so disengaging also hides
        // the exit button.
        TouchCharacterInput.SharedControls.Controls.gameObject.SetActive(engaged);

        if (engaged)
        {
            // Every part is disabled first, so only the exit button is visible once it is
            // re-enabled below.
            TouchCharacterInput.SharedControls.DisableAllParts();
            exitVehicleButton.gameObject.SetActive(true);
            exitVehicleButton.Text = "Exit Vehicle";
            // Subscribes on each engage and unsubscribes on disengage, so events reach this
            // handler only while it is engaged.
            exitVehicleButton.Pressed += ExitVehicleButtonPressed;
        }
        else
        {
            exitVehicleButton.Pressed -= ExitVehicleButtonPressed;
        }
    }

    private void ExitVehicleButtonPressed()
    {
        exitVehicleButtonPressed = true;
    }
}
