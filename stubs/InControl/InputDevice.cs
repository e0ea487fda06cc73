// Stand-in for InControl's InputDevice: a gamepad with an Xbox-style layout whose controls the host sets.
using System;
using System.Collections.Generic;

namespace InControl
{
	public class InputDevice
	{
		private readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

		public InputDevice(string name)
		{
			Name = name;
			// Every control type gets a control, so each property and GetControl find one; in
			// InControl a device has only the controls it adds, and GetControl gives
			// InputControl.Null for others.
			foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
				controls[type] = new InputControl();
			LeftStick = new TwoAxisInputControl();
			RightStick = new TwoAxisInputControl();
		}

		public string Name { get; private set; }

		public TwoAxisInputControl LeftStick { get; private set; }
		public TwoAxisInputControl RightStick { get; private set; }

		public InputControl Action1 { get { return controls[InputControlType.Action1]; } }
		public InputControl Action2 { get { return controls[InputControlType.Action2]; } }
		public InputControl Action3 { get { return controls[InputControlType.Action3]; } }
		public InputControl Action4 { get { return controls[InputControlType.Action4]; } }
		public InputControl LeftBumper { get { return controls[InputControlType.LeftBumper]; } }
		public InputControl RightBumper { get { return controls[InputControlType.RightBumper]; } }
		public InputControl LeftTrigger { get { return controls[InputControlType.LeftTrigger]; } }
		public InputControl RightTrigger { get { return controls[InputControlType.RightTrigger]; } }
		public InputControl DPadUp { get { return controls[InputControlType.DPadUp]; } }
		public InputControl DPadDown { get { return controls[InputControlType.DPadDown]; } }
		public InputControl DPadLeft { get { return controls[InputControlType.DPadLeft]; } }
		public InputControl DPadRight { get { return controls[InputControlType.DPadRight]; } }
		public InputControl LeftStickButton { get { return controls[InputControlType.LeftStickButton]; } }
		public InputControl RightStickButton { get { return controls[InputControlType.RightStickButton]; } }

		// Start and Back have no property of their own, as in InControl.
		public InputControl GetControl(InputControlType controlType)
		{
			return controls[controlType];
		}
	}
}
