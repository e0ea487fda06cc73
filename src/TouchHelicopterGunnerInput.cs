/*
 * Turns the shared touch controls into gunner input. Start caches the shared aim slider, fire
 * highlight and exit button; SetEngaged shows just those parts and hooks the button; each
 * ProcessInput reads aim and fire and consumes a latched exit press.
 */
using System;
using UnityEngine;

/// <summary>
/// Touch processor for gunners. It shows the aim slider of the shared touch controls and the exit
/// button.
/// </summary>
public class TouchHelicopterGunnerInput : RoleInputProcessor, HelicopterGunnerInput.Processor, ControlTypes.TouchProcessor
{
    public Vector2? RelativeAim { get; private set; }
    public Vector2? AbsoluteAim { get { return null; } }
    public bool Fire { get; private set; }
    public bool Exit { get; private set; }

    Slider touchAim;
    TouchCharacterInput.ToggleGameObjectPair fireHighlight;
    Button exitVehicleButton;
    bool exitVehicleButtonPressed;

    Action<bool> setFire;
    Action<Vector2?> setRelativeAim;

    void Start()
    {
        // Fire and RelativeAim have private setters, so TouchCharacterInput.SetAimAndFire writes
        // them through these delegates.
        setFire = delegate(bool x) { Fire = x; };
        setRelativeAim = delegate(Vector2? x) { RelativeAim = x; };

        touchAim = TouchCharacterInput.SharedControls.AimSlider;
        fireHighlight = TouchCharacterInput.SharedControls.FireHighlight;
        exitVehicleButton = TouchCharacterInput.SharedControls.ExitVehicleButton;
    }

    public override ProcessorStatus ProcessInput()
    {
        TouchCharacterInput.SetAimAndFire(touchAim, setRelativeAim, setFire, fireHighlight);

        // The press is latched by the event and consumed here.
        Exit = exitVehicleButtonPressed;
        // Cleared so Exit is true for one ProcessInput only; several presses between two calls
        // give a single exit.
        exitVehicleButtonPressed = false;

        return TouchCharacterInput.TouchProcessorStatus();
    }

    public override void SetEngaged(bool engaged)
    {
        TouchCharacterInput.SharedControls.Controls.gameObject.SetActive(engaged);

        if (engaged)
        {
            // The controls are shared with other roles, so every part is hidden before this role's
            // parts are shown again.
            TouchCharacterInput.SharedControls.DisableAllParts();

            TouchCharacterInput.SharedControls.AimControl.SetActive(true);
            fireHighlight.EnableBoth(true);

            exitVehicleButton.gameObject.SetActive(true);
            exitVehicleButton.Text = "Exit Vehicle";
            exitVehicleButton.Pressed += ExitVehicleButtonPressed;
        }
        else
        {
            // Unhooked so that presses on the shared button while this processor is disengaged are
            // not latched here.
            exitVehicleButton.Pressed -= ExitVehicleButtonPressed;
        }
    }

    void ExitVehicleButtonPressed()
    {
        exitVehicleButtonPressed = true;
    }
}
