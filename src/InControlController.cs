using UnityEngine;
using InControl;

/// <summary>
/// A gamepad read through InControl. The n-th one made reads the n-th InControl device, so gamepad
/// slot n gets device n.
/// </summary>
public class InControlController : XboxishGamepad
{
    private static int made;
    private int deviceIndex;

    public InControlController()
    {
        deviceIndex = made++;
    }

    /// <summary>
    /// Null while fewer devices are attached than this slot needs.
    /// </summary>
    private InputDevice Device
    {
        get
        {
            var devices = InputManager.Devices;
            return deviceIndex < devices.Count ? devices[deviceIndex] : null;
        }
    }

    /// <summary>
    /// InControl reports up as positive y; the game's sticks report down as positive, so y is
    /// flipped.
    /// </summary>
    private static Vector2 Stick(TwoAxisInputControl stick) { return new Vector2(stick.X, -stick.Y); }

    public override Vector2 LeftStick { get { return Stick(Device.LeftStick); } }
    public override Vector2 RightStick { get { return Stick(Device.RightStick); } }
    public override bool A { get { return Device.Action1.IsPressed; } }
    public override bool B { get { return Device.Action2.IsPressed; } }
    public override bool X { get { return Device.Action3.IsPressed; } }
    public override bool Y { get { return Device.Action4.IsPressed; } }
    public override bool Start { get { return Device.GetControl(InputControlType.Start).IsPressed; } }
    public override bool Back { get { return Device.GetControl(InputControlType.Back).IsPressed; } }
    public override bool LB { get { return Device.LeftBumper.IsPressed; } }
    public override bool RB { get { return Device.RightBumper.IsPressed; } }
    public override float LT { get { return Device.LeftTrigger.Value; } }
    public override float RT { get { return Device.RightTrigger.Value; } }
    public override bool DPadUp { get { return Device.DPadUp.IsPressed; } }
    public override bool DPadDown { get { return Device.DPadDown.IsPressed; } }
    public override bool DPadLeft { get { return Device.DPadLeft.IsPressed; } }
    public override bool DPadRight { get { return Device.DPadRight.IsPressed; } }
    public override bool LeftStickClick { get { return Device.LeftStickButton.IsPressed; } }
    public override bool RightStickClick { get { return Device.RightStickButton.IsPressed; } }

    public override bool IsAvailable() { return Device != null; }

    /// <summary>
    /// The device's name and the slot's number, counted from 1: "Xbox 360 Controller 1".
    /// </summary>
    public override string Name { get { return (Device == null ? "Controller" : Device.Name) + " " + (deviceIndex + 1); } }
}
