// Stand-in for Clipper 5's EndType: how offset paths end (closed is the only one used).
namespace ClipperLib
{
	public enum EndType { etClosed }
}
