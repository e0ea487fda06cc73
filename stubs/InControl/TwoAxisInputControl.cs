// Stand-in for InControl's TwoAxisInputControl: a stick, X right and Y up, each -1 to 1, set by the host.
namespace InControl
{
	public class TwoAxisInputControl
	{
		public float X { get; set; }
		public float Y { get; set; }
	}
}
