/*
 * Shows the names of connected joysticks, then whether button 16 is held on each of four pads.
 */
using UnityEngine;

public class JoystickList : MonoBehaviour
{
	public GUIStyle style;
	
	void OnGUI()
	{
		string str = string.Join("\n", Input.GetJoystickNames()) + "\n\n";
		for (int i = 0; i < 4; i++)
			str += Input.GetKey(Gamepad.GetButtonKeyName(i, 16)) + "\n";
		GUI.Label(new Rect(32, 32, 1000, 1000), str, style);
	}
}
