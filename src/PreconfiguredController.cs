/*
 * Reads a joystick the engine reports as preconfigured through named input axes and buttons,
 * exposing it through the common XboxishGamepad layout.
 */
using UnityEngine;

public class PreconfiguredController : XboxishGamepad
{
    /// <summary>
    /// A d-pad axis must pass this magnitude in either direction to count as pressed.
    /// </summary>
    private const float dPadAxisThreshold = 0.1f;

    private string leftStickHorizontal;
    private string leftStickVertical;
    private string rightStickHorizontal;
    private string rightStickVertical;
    private string buttonA;
    private string buttonB;
    private string buttonX;
    private string buttonY;
    private string buttonStart;
    private string buttonBack;
    private string buttonLB;
    private string buttonRB;
    private string leftTrigger;
    private string rightTrigger;
    private string buttonDPadUp;
    private string buttonDPadDown;
    private string buttonDPadLeft;
    private string buttonDPadRight;
    private string dPadHorizontal;
    private string dPadVertical;
    private string buttonLeftStickClick;
    private string buttonRightStickClick;
    private int joystickIndex;

    /// <summary>
    /// Resolves each control to an engine axis or button name for this joystick slot once, so the
    /// getters only look values up.
    /// </summary>
    public PreconfiguredController(int index)
    {
        leftStickHorizontal = Gamepad.GetAxisName(index, 1);
        leftStickVertical = Gamepad.GetAxisName(index, 2);
        rightStickHorizontal = Gamepad.GetAxisName(index, 4);
        rightStickVertical = Gamepad.GetAxisName(index, 5);

        buttonA = Gamepad.GetButtonKeyName(index, 0);
        buttonB = Gamepad.GetButtonKeyName(index, 1);
        buttonX = Gamepad.GetButtonKeyName(index, 2);
        buttonY = Gamepad.GetButtonKeyName(index, 3);
        buttonStart = Gamepad.GetButtonKeyName(index, 7);
        buttonBack = Gamepad.GetButtonKeyName(index, 6);
        buttonLB = Gamepad.GetButtonKeyName(index, 4);
        buttonRB = Gamepad.GetButtonKeyName(index, 5);
        leftTrigger = Gamepad.GetAxisName(index, 3);
        rightTrigger = Gamepad.GetAxisName(index, 6);
        dPadHorizontal = Gamepad.GetAxisName(index, 7);
        dPadVertical = Gamepad.GetAxisName(index, 8);
        buttonLeftStickClick = Gamepad.GetButtonKeyName(index, 9);
        buttonRightStickClick = Gamepad.GetButtonKeyName(index, 10);

        joystickIndex = index;
    }

    /// <summary>
    /// Raw axes carry no engine smoothing, so stick values track the hardware directly.
    /// </summary>
    public override Vector2 LeftStick { get { return new Vector2(Input.GetAxisRaw(leftStickHorizontal), Input.GetAxisRaw(leftStickVertical)); } }
    public override Vector2 RightStick { get { return new Vector2(Input.GetAxisRaw(rightStickHorizontal), Input.GetAxisRaw(rightStickVertical)); } }
    public override bool A { get { return Input.GetKey(buttonA); } }
    public override bool B { get { return Input.GetKey(buttonB); } }
    public override bool X { get { return Input.GetKey(buttonX); } }
    public override bool Y { get { return Input.GetKey(buttonY); } }
    public override bool Start { get { return Input.GetKey(buttonStart); } }
    public override bool Back { get { return Input.GetKey(buttonBack); } }
    public override bool LB { get { return Input.GetKey(buttonLB); } }
    public override bool RB { get { return Input.GetKey(buttonRB); } }
    /// <summary>
    /// Trigger values are returned as read, with no remapping.
    /// </summary>
    public override float LT { get { return Input.GetAxisRaw(leftTrigger); } }
    public override float RT { get { return Input.GetAxisRaw(rightTrigger); } }
    /// <summary>
    /// Negative vertical d-pad values mean up. For example, -0.5 gives DPadUp true and DPadDown
    /// false, while 0.05 gives neither.
    /// </summary>
    public override bool DPadUp { get { return Input.GetAxisRaw(dPadVertical) < -dPadAxisThreshold; } }
    public override bool DPadDown { get { return Input.GetAxisRaw(dPadVertical) > dPadAxisThreshold; } }
    /// <summary>
    /// The horizontal axis uses the same threshold, with negative values meaning left.
    /// </summary>
    public override bool DPadLeft { get { return Input.GetAxisRaw(dPadHorizontal) < -dPadAxisThreshold; } }
    public override bool DPadRight { get { return Input.GetAxisRaw(dPadHorizontal) > dPadAxisThreshold; } }
    public override bool LeftStickClick { get { return Input.GetKey(buttonLeftStickClick); } }
    public override bool RightStickClick { get { return Input.GetKey(buttonRightStickClick); } }

    /// <summary>
    /// Available only when a joystick exists at this slot and its name is one the engine reports as
    /// preconfigured. This excludes the controllers handled by TattieBogleXboxController.
    /// </summary>
    public override bool IsAvailable()
    {
        // The slot must still exist in the current joystick list, because joysticks can be
        // connected or removed at runtime.
        var joysticks = Gamepad.JoystickNames;

        if (joystickIndex >= joysticks.Count)
            return false;
        if (!Input.IsJoystickPreconfigured(joysticks[joystickIndex]))
            return false;

        return true;
    }

    /// <summary>
    /// Labels are numbered from 1. For example, slot 2 gives "Controller 3".
    /// </summary>
    public override string Name { get { return "Controller " + (joystickIndex+1); } }
}
