// Stand-in for Poly2Tri's DelaunayTriangle: a triangle of the result, its corners counter-clockwise.
using System;

namespace Poly2Tri
{
	public class DelaunayTriangle
	{
		public FixedArray3<TriangulationPoint> Points;

		public DelaunayTriangle(TriangulationPoint p1, TriangulationPoint p2, TriangulationPoint p3)
		{
			Points._0 = p1;
			Points._1 = p2;
			Points._2 = p3;
		}

		public double Area()
		{
			return Math.Abs(P2T.Cross(Points._0, Points._1, Points._2)) / 2;
		}

		public TriangulationPoint Centroid()
		{
			return new TriangulationPoint((Points._0.X + Points._1.X + Points._2.X) / 3, (Points._0.Y + Points._1.Y + Points._2.Y) / 3);
		}
	}
}
