// Stand-in for Poly2Tri's Polygon: an outline with holes and Steiner points; P2T.Triangulate fills Triangles.
using System.Collections.Generic;

namespace Poly2Tri
{
	public class Polygon
	{
		private readonly List<TriangulationPoint> points;
		/// <summary>
		/// Empty, not null, before triangulating; in Poly2Tri, Triangles stays null until
		/// triangulation runs.
		/// </summary>
		private readonly List<DelaunayTriangle> triangles = new List<DelaunayTriangle>();
		internal readonly List<Polygon> holes = new List<Polygon>();
		internal readonly List<TriangulationPoint> steinerPoints = new List<TriangulationPoint>();

		public Polygon(IEnumerable<PolygonPoint> points)
		{
			this.points = new List<TriangulationPoint>(points);
		}

		public IList<TriangulationPoint> Points { get { return points; } }
		public IList<DelaunayTriangle> Triangles { get { return triangles; } }

		public void AddHole(Polygon poly)
		{
			holes.Add(poly);
		}

		public void AddSteinerPoint(TriangulationPoint point)
		{
			steinerPoints.Add(point);
		}
	}
}
