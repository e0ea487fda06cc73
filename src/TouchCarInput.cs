/// <summary>
/// Drives a car from the shared touch controls: the forwards/backwards slider gives DesiredSpeed,
/// the left and right buttons give ClockwiseRotation, and the exit button's Pressed event sets a
/// flag that ProcessInput turns into a one-call Exit. SetEngaged shows only the parts a car needs.
/// </summary>
public class TouchCarInput : RoleInputProcessor, CarInput.Processor, ControlTypes.TouchProcessor
{
    Slider speedSlider;

    Button leftButton;
    Button rightButton;

    Button exitVehicleButton;
    bool exitVehicleButtonPressed;

    public float DesiredSpeed { get; private set; }

    public float ClockwiseRotation { get; private set; }

    public bool Exit { get; private set; }

    void Start()
    {
        speedSlider = TouchCharacterInput.SharedControls.ForwardsBackwardsSlider;
        leftButton = TouchCharacterInput.SharedControls.LeftButton;
        rightButton = TouchCharacterInput.SharedControls.RightButton;
        exitVehicleButton = TouchCharacterInput.SharedControls.ExitVehicleButton;
    }

    public override ProcessorStatus ProcessInput()
    {
        // A 0.2 deadzone is removed and the rest rescaled, so slider 0.6 gives 0.5 and 0.1 gives
        // 0.
        DesiredSpeed = XboxishGamepadCarInput.DeadzoneClampAndScale(speedSlider.Output1D, 0.2f);

        // Both buttons held cancel to 0.
        ClockwiseRotation = (leftButton.IsDownNow ? -1 : 0) + (rightButton.IsDownNow ? 1 : 0);

        Exit = exitVehicleButtonPressed;
        // Clearing after copying makes each press report Exit for exactly one call.
        exitVehicleButtonPressed = false;

        return TouchCharacterInput.TouchProcessorStatus();
    }

    public override void SetEngaged(bool engaged)
    {
        // The whole shared control tree is hidden when disengaged.
        TouchCharacterInput.SharedControls.Controls.gameObject.SetActive(engaged);

        if (engaged)
        {
            TouchCharacterInput.SharedControls.DisableAllParts();

            TouchCharacterInput.SharedControls.ForwardsBackwardsControl.SetActive(true);
            TouchCharacterInput.SharedControls.LeftRightButtons.SetActive(true);

            exitVehicleButton.gameObject.SetActive(true);
            exitVehicleButton.Text = "Exit Vehicle";
            exitVehicleButton.Pressed += ExitVehicleButtonPressed;
        }
        else
        {
            exitVehicleButton.Pressed -= ExitVehicleButtonPressed;
        }
    }

    void ExitVehicleButtonPressed()
    {
        exitVehicleButtonPressed = true;
    }
}
