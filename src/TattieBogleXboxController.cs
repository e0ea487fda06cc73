/*
 * Reads the listed controller models when the engine does not report them as preconfigured,
 * mapping their raw button and axis indices onto the XboxishGamepad layout. Availability is
 * decided by exact joystick name, and that name also picks the label. Trigger getters remap the
 * raw axis range and remember their last value.
 */
using UnityEngine;

public class TattieBogleXboxController : XboxishGamepad
{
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
    private float lastLeftTrigger;
    private float lastRightTrigger;
    private string buttonDPadUp;
    private string buttonDPadDown;
    private string buttonDPadLeft;
    private string buttonDPadRight;
    private string buttonLeftStickClick;
    private string buttonRightStickClick;
    private int joystickIndex;

    /// <summary>
    /// Caches the axis and button names for this joystick slot so the getters only look values up.
    /// </summary>
    public TattieBogleXboxController(int index)
    {
        leftStickHorizontal = Gamepad.GetAxisName(index, 1);
        leftStickVertical = Gamepad.GetAxisName(index, 2);
        rightStickHorizontal = Gamepad.GetAxisName(index, 3);
        rightStickVertical = Gamepad.GetAxisName(index, 4);
        buttonA = Gamepad.GetButtonKeyName(index, 16);
        buttonB = Gamepad.GetButtonKeyName(index, 17);
        buttonX = Gamepad.GetButtonKeyName(index, 18);
        buttonY = Gamepad.GetButtonKeyName(index, 19);
        buttonStart = Gamepad.GetButtonKeyName(index, 9);
        buttonBack = Gamepad.GetButtonKeyName(index, 10);
        buttonLB = Gamepad.GetButtonKeyName(index, 13);
        buttonRB = Gamepad.GetButtonKeyName(index, 14);
        leftTrigger = Gamepad.GetAxisName(index, 5);
        rightTrigger = Gamepad.GetAxisName(index, 6);
        buttonDPadUp = Gamepad.GetButtonKeyName(index, 5);
        buttonDPadDown = Gamepad.GetButtonKeyName(index, 6);
        buttonDPadLeft = Gamepad.GetButtonKeyName(index, 7);
        buttonDPadRight = Gamepad.GetButtonKeyName(index, 8);
        buttonLeftStickClick = Gamepad.GetButtonKeyName(index, 11);
        buttonRightStickClick = Gamepad.GetButtonKeyName(index, 12);

        joystickIndex = index;
    }

    /// <summary>
    /// Names are compared with Array.IndexOf, which is an exact, case-sensitive match, so any other
    /// spelling leaves the controller unavailable.
    /// </summary>
    private static string[] validXbox360JoystickNames = new string[] {
        "Microsoft Wireless 360 Controller",// Windows
        "©Microsoft Corporation Controller",// Mac
        "©Microsoft Corporation Xbox 360 Wired Controller",// Linux
    };
    /// <summary>
    /// Membership in this list also switches the label to Xbox One.
    /// </summary>
    private static string[] validXboxOneJoystickNames = new string[] {
        "Microsoft Xbox One Wired Controller",
    };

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
    public override float LT
    {
        get
        {
            // A raw -1..1 value maps to 0..1: -1 gives 0, 0.5 gives 0.75 and 1 gives 1.
            float raw = Input.GetAxisRaw(leftTrigger);
            // A raw reading of exactly 0 is not converted, so the previous value is kept. Before
            // any non-zero reading the trigger reads 0.
            if (raw != 0)
                lastLeftTrigger = raw * 0.5f + 0.5f;
            // The getter updates state, so the value changes only when it is read, as IsActive
            // does each frame.
            return lastLeftTrigger;
        }
    }
    public override float RT
    {
        get
        {
            // Same remapping as LT: a raw -0.2 stores 0.4.
            float raw = Input.GetAxisRaw(rightTrigger);
            if (raw != 0)
                lastRightTrigger = raw * 0.5f + 0.5f;
            return lastRightTrigger;
        }
    }
    public override bool DPadUp { get { return Input.GetKey(buttonDPadUp); } }
    public override bool DPadDown { get { return Input.GetKey(buttonDPadDown); } }
    public override bool DPadLeft { get { return Input.GetKey(buttonDPadLeft); } }
    public override bool DPadRight { get { return Input.GetKey(buttonDPadRight); } }
    public override bool LeftStickClick { get { return Input.GetKey(buttonLeftStickClick); } }
    public override bool RightStickClick { get { return Input.GetKey(buttonRightStickClick); } }

    public override bool IsAvailable()
    {
        var joysticks = Gamepad.JoystickNames;

        if (joystickIndex >= joysticks.Count)
            return false;

        string joystick = joysticks[joystickIndex];

        // Ignore preconfigured controllers
        if (Input.IsJoystickPreconfigured(joystick))
            return false;

        // The joystick must match one of the two name lists.
        return System.Array.IndexOf(validXbox360JoystickNames, joystick) != -1 || System.Array.IndexOf(validXboxOneJoystickNames, joystick) != -1;
    }

    public override string Name
    {
        get
        {
            var joysticks = Gamepad.JoystickNames;

            // The joystick at this slot may have been removed since it was checked.
            if (joystickIndex >= joysticks.Count)
                return "Unknown Controller";

            return GetControllerName(joystickIndex, System.Array.IndexOf(validXboxOneJoystickNames, joysticks[joystickIndex]) != -1);
        }
    }

    public static string GetControllerName(int joystickIndex, bool xboxOne)
    {
        // For example, index 0 with xboxOne false gives "Xbox 360 Controller 1".
        return (xboxOne ? "Xbox One" : "Xbox 360") + " Controller " + (joystickIndex + 1);
    }
}
