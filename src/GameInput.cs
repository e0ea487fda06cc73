using UnityEngine;

public static class GameInput
{
    public static bool GetKey(string name)
    {
        return Input.GetKey(name);
    }

    public static float GetAxisRaw(string axisName)
    {
        return Input.GetAxisRaw(axisName);
    }

	public static bool IsJoystickPreconfigured(string name)
	{
		// Always false here, whatever the name.
		return false;
	}
}
