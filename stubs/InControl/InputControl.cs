// Stand-in for InControl's InputControl: one button or trigger of a device, its value set by the host.
namespace InControl
{
	public class InputControl
	{
		// Buttons 0 or 1, triggers 0 to 1.
		public float Value { get; set; }

		public bool IsPressed { get { return Value != 0; } }
	}
}
