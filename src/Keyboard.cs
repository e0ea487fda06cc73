using UnityEngine;

/// <summary>
/// The keyboard keys of every role: A and D move left and right, W and S up and down (S ducks),
/// Space jumps, Left Shift walks, Q takes the next weapon and E enters or leaves a vehicle.
/// </summary>
public static class Keyboard
{
    /// <summary>
    /// Phones and tablets have neither keyboard nor mouse.
    /// </summary>
    public static bool AreKeyboardAndMouseAvailable()
    {
        RuntimePlatform platform = Application.platform;
        return platform != RuntimePlatform.Android && platform != RuntimePlatform.IPhonePlayer;
    }

    /// <summary>
    /// -1 left, 1 right, 0 for neither or both.
    /// </summary>
    public static float Horizontal { get { return Axis(KeyCode.A, KeyCode.D); } }

    /// <summary>
    /// -1 down, 1 up, 0 for neither or both.
    /// </summary>
    public static float Vertical { get { return Axis(KeyCode.S, KeyCode.W); } }

    public static bool WalkModifier { get { return Input.GetKey(KeyCode.LeftShift); } }
    public static bool Jump { get { return Input.GetKey(KeyCode.Space); } }
    public static bool NextWeaponPressedThisFrame { get { return Input.GetKeyDown(KeyCode.Q); } }
    public static bool EnterVehiclePressedThisFrame { get { return Input.GetKeyDown(KeyCode.E); } }
    public static bool ExitVehiclePressedThisFrame { get { return Input.GetKeyDown(KeyCode.E); } }

    static float Axis(KeyCode negative, KeyCode positive)
    {
        return (Input.GetKey(positive) ? 1 : 0) - (Input.GetKey(negative) ? 1 : 0);
    }
}
