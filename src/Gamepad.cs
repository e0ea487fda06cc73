using UnityEngine;
using System.Collections.ObjectModel;

/// <summary>
/// Names of the engine's joystick inputs. Slots count from 0, the engine's joysticks from 1:
/// slot 0, button 3 is "joystick 1 button 3"; slot 0, axis 2 is "joystick 1 axis 2".
/// </summary>
public static class Gamepad
{
    public static string GetAxisName(int index, int axis)
    {
        return "joystick " + (index + 1) + " axis " + axis;
    }

    public static string GetButtonKeyName(int index, int button)
    {
        return "joystick " + (index + 1) + " button " + button;
    }

    /// <summary>
    /// The connected joysticks' names, by slot.
    /// </summary>
    public static ReadOnlyCollection<string> JoystickNames
    {
        get { return System.Array.AsReadOnly(Input.GetJoystickNames()); }
    }
}
