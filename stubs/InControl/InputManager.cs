// Stand-in for InControl's InputManager: the devices the host attaches, in order.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace InControl
{
	public static class InputManager
	{
		private static readonly List<InputDevice> devices = new List<InputDevice>();
		private static readonly ReadOnlyCollection<InputDevice> readOnlyDevices = devices.AsReadOnly();

		public static ReadOnlyCollection<InputDevice> Devices { get { return readOnlyDevices; } }

		public static void AttachDevice(InputDevice inputDevice)
		{
			// Raises no OnDeviceAttached event, unlike InControl.
			devices.Add(inputDevice);
		}

		public static void DetachDevice(InputDevice inputDevice)
		{
			devices.Remove(inputDevice);
		}
	}
}
