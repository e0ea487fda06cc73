// Stand-in for InControl's InputControlType: names of a device's buttons and triggers, for InputDevice.GetControl.
namespace InControl
{
	public enum InputControlType
	{
		Action1, Action2, Action3, Action4,
		LeftBumper, RightBumper, LeftTrigger, RightTrigger,
		DPadUp, DPadDown, DPadLeft, DPadRight,
		LeftStickButton, RightStickButton,
		Start, Back
	}
}
