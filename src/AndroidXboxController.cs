/*
 * Reads one Android gamepad through named engine axes and keys. The constructor resolves every
 * stick, trigger, D-pad axis and button of the given slot to a name once. Each property then reads
 * its name on every access, so values are never cached. IsAvailable gates the whole mapping on the
 * platform and on the slot's joystick name, and Name labels the slot for display.
 */
using UnityEngine;

public class AndroidXboxController : XboxishGamepad
{
    /// <summary>
    /// D-pad axis values beyond ±0.1 count as pressed, as for the preconfigured layout.
    /// </summary>
    private const float dPadAxisThreshold = 0.1f;

    /// <summary>
    /// Axis and key names built from the slot index by the constructor; they do not change
    /// afterwards.
    /// </summary>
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
    private string dPadHorizontal;
    private string dPadVertical;
    private string buttonLeftStickClick;
    private string buttonRightStickClick;
    /// <summary>
    /// Kept for IsAvailable, which looks up this slot's joystick name, and for Name.
    /// </summary>
    private int joystickIndex;

    /// <summary>
    /// Maps a numbered gamepad slot to the button and axis numbers an Xbox-style pad has on
    /// Android: the D-pad is axes 5 and 6, the triggers axes 7 and 8 (0 to 1).
    /// </summary>
    public AndroidXboxController(int index)
    {
        // Axes are numbered from 1 and buttons from 0. Buttons 6 and 7 are not mapped here.
        leftStickHorizontal = Gamepad.GetAxisName(index, 1);
        leftStickVertical = Gamepad.GetAxisName(index, 2);
        rightStickHorizontal = Gamepad.GetAxisName(index, 3);
        rightStickVertical = Gamepad.GetAxisName(index, 4);
        dPadHorizontal = Gamepad.GetAxisName(index, 5);
        dPadVertical = Gamepad.GetAxisName(index, 6);
        leftTrigger = Gamepad.GetAxisName(index, 7);
        rightTrigger = Gamepad.GetAxisName(index, 8);

        buttonA = Gamepad.GetButtonKeyName(index, 0);
        buttonB = Gamepad.GetButtonKeyName(index, 1);
        buttonX = Gamepad.GetButtonKeyName(index, 2);
        buttonY = Gamepad.GetButtonKeyName(index, 3);
        buttonLB = Gamepad.GetButtonKeyName(index, 4);
        buttonRB = Gamepad.GetButtonKeyName(index, 5);
        buttonLeftStickClick = Gamepad.GetButtonKeyName(index, 8);
        buttonRightStickClick = Gamepad.GetButtonKeyName(index, 9);
        buttonStart = Gamepad.GetButtonKeyName(index, 10);
        buttonBack = Gamepad.GetButtonKeyName(index, 11);

        joystickIndex = index;
    }

    /// <summary>
    /// GetAxisRaw applies no smoothing, so stick, trigger and D-pad values follow the device
    /// directly.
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
    public override float LT { get { return Input.GetAxisRaw(leftTrigger); } }
    public override float RT { get { return Input.GetAxisRaw(rightTrigger); } }
    /// <summary>
    /// Up is a negative vertical value. For example, -0.5 gives DPadUp, +0.5 gives DPadDown, and
    /// -0.05 gives neither.
    /// </summary>
    public override bool DPadUp { get { return Input.GetAxisRaw(dPadVertical) < -dPadAxisThreshold; } }
    public override bool DPadDown { get { return Input.GetAxisRaw(dPadVertical) > dPadAxisThreshold; } }
    public override bool DPadLeft { get { return Input.GetAxisRaw(dPadHorizontal) < -dPadAxisThreshold; } }
    public override bool DPadRight { get { return Input.GetAxisRaw(dPadHorizontal) > dPadAxisThreshold; } }
    public override bool LeftStickClick { get { return Input.GetKey(buttonLeftStickClick); } }
    public override bool RightStickClick { get { return Input.GetKey(buttonRightStickClick); } }

    /// <summary>
    /// Available only on Android, when a joystick is connected at this slot and is not one of the
    /// preconfigured ones.
    /// </summary>
    public override bool IsAvailable()
    {
        if (Application.platform != RuntimePlatform.Android)
            return false;

        var joysticks = Gamepad.JoystickNames;

        // With two names listed, slot index 2 falls past the end and counts as not connected.
        if (joystickIndex >= joysticks.Count)
            return false;

        string joystick = joysticks[joystickIndex];

        // An empty name in the slot also counts as not connected, and a name the engine lists as
        // preconfigured rules the slot out.
        return !string.IsNullOrEmpty(joystick) && !Input.IsJoystickPreconfigured(joystick);
    }

    /// <summary>
    /// One-based for display: slot index 0 is named Controller 1.
    /// </summary>
    public override string Name { get { return "Controller " + (joystickIndex+1); } }
}
