// Stand-in for Poly2Tri's TriangulationPoint: a polygon corner or Steiner point, read as doubles or floats.
namespace Poly2Tri
{
	public class TriangulationPoint
	{
		public double X;
		public double Y;

		public TriangulationPoint(double x, double y)
		{
			X = x;
			Y = y;
		}

		public float Xf { get { return (float)X; } }
		public float Yf { get { return (float)Y; } }
	}
}
