// Stand-in for Clipper 5's JoinType: how offset corners are joined (mitred is the only one used).
namespace ClipperLib
{
	public enum JoinType { jtMiter }
}
