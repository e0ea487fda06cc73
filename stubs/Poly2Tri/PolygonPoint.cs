// Stand-in for Poly2Tri's PolygonPoint: a corner of a Polygon.
namespace Poly2Tri
{
	public class PolygonPoint : TriangulationPoint
	{
		public PolygonPoint(double x, double y) : base(x, y) { }
	}
}
