// Stand-in for Poly2Tri's P2T: ear clipping (each hole joined to the outline by a cut), then each Steiner
// point splits the triangle it falls in. Triangles come out counter-clockwise.
using System;
using System.Collections.Generic;

namespace Poly2Tri
{
	public static class P2T
	{
		private const double Epsilon = 1e-9;

		public static void Triangulate(Polygon p)
		{
			List<TriangulationPoint> ring = Oriented(p.Points, true);
			var holes = new List<List<TriangulationPoint>>();
			foreach (Polygon hole in p.holes)
				holes.Add(Oriented(hole.Points, false));
			for (int i = 0; i < holes.Count; i++)
				ring = Bridge(ring, holes[i], holes.GetRange(i, holes.Count - i));

			IList<DelaunayTriangle> triangles = p.Triangles;
			triangles.Clear();
			ClipEars(ring, triangles);
			foreach (TriangulationPoint point in p.steinerPoints)
				Split(triangles, point);
		}

		// Twice the signed area of abc: positive when a, b, c turn counter-clockwise.
		internal static double Cross(TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
		{
			return (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
		}

		private static List<TriangulationPoint> Oriented(IList<TriangulationPoint> points, bool counterClockwise)
		{
			var result = new List<TriangulationPoint>(points);
			double area = 0;
			for (int i = 0, n = result.Count; i < n; i++)
				area += result[i].X * result[(i + 1) % n].Y - result[(i + 1) % n].X * result[i].Y;
			if ((area > 0) != counterClockwise)
				result.Reverse();
			return result;
		}

		// Cuts from the hole's rightmost corner to the nearest outline corner it sees (corners already used by
		// a cut are skipped) and walks the cut both ways, so the hole becomes part of the outline.
		private static List<TriangulationPoint> Bridge(List<TriangulationPoint> ring, List<TriangulationPoint> hole, List<List<TriangulationPoint>> obstacles)
		{
			int m = 0;
			for (int i = 1; i < hole.Count; i++)
				if (hole[i].X > hole[m].X)
					m = i;
			TriangulationPoint from = hole[m];

			int nearest = -1, nearestSeen = -1;
			double nearestDistance = double.MaxValue, nearestSeenDistance = double.MaxValue;
			for (int i = 0; i < ring.Count; i++)
			{
				TriangulationPoint to = ring[i];
				if (ring.IndexOf(to) != ring.LastIndexOf(to))
					continue;
				double distance = (to.X - from.X) * (to.X - from.X) + (to.Y - from.Y) * (to.Y - from.Y);
				if (distance < nearestDistance)
				{
					nearest = i;
					nearestDistance = distance;
				}
				if (distance < nearestSeenDistance && !Blocked(from, to, ring) && !obstacles.Exists((o) => Blocked(from, to, o)))
				{
					nearestSeen = i;
					nearestSeenDistance = distance;
				}
			}
			int cut = nearestSeen != -1 ? nearestSeen : nearest;

			var result = new List<TriangulationPoint>(ring.GetRange(0, cut + 1));
			for (int i = 0; i <= hole.Count; i++)
				result.Add(hole[(m + i) % hole.Count]);
			result.Add(ring[cut]);
			result.AddRange(ring.GetRange(cut + 1, ring.Count - cut - 1));
			return result;
		}

		private static bool Blocked(TriangulationPoint a, TriangulationPoint b, List<TriangulationPoint> loop)
		{
			for (int i = 0, n = loop.Count; i < n; i++)
			{
				TriangulationPoint c = loop[i], d = loop[(i + 1) % n];
				if (c == a || c == b || d == a || d == b)
					continue;
				double d1 = Cross(c, d, a), d2 = Cross(c, d, b), d3 = Cross(a, b, c), d4 = Cross(a, b, d);
				if (d1 * d2 > 0 || d3 * d4 > 0)
					continue;
				if (d1 != 0 || d2 != 0)
					return true;
				// Collinear: blocked when the two segments overlap.
				if (Math.Max(Math.Min(a.X, b.X), Math.Min(c.X, d.X)) <= Math.Min(Math.Max(a.X, b.X), Math.Max(c.X, d.X))
					&& Math.Max(Math.Min(a.Y, b.Y), Math.Min(c.Y, d.Y)) <= Math.Min(Math.Max(a.Y, b.Y), Math.Max(c.Y, d.Y)))
					return true;
			}
			return false;
		}

		private static void ClipEars(List<TriangulationPoint> v, IList<DelaunayTriangle> triangles)
		{
			int i = 0, misses = 0;
			while (v.Count > 3)
			{
				int n = v.Count;
				i %= n;
				if (IsEar(v, v[(i + n - 1) % n], v[i], v[(i + 1) % n]))
				{
					Add(triangles, v[(i + n - 1) % n], v[i], v[(i + 1) % n]);
					v.RemoveAt(i);
					misses = 0;
				}
				else if (++misses >= n)
				{
					// No ear left (a degenerate outline): the most convex corner goes.
					int k = 0;
					for (int j = 1; j < n; j++)
						if (Cross(v[(j + n - 1) % n], v[j], v[(j + 1) % n]) > Cross(v[(k + n - 1) % n], v[k], v[(k + 1) % n]))
							k = j;
					Add(triangles, v[(k + n - 1) % n], v[k], v[(k + 1) % n]);
					v.RemoveAt(k);
					misses = 0;
				}
				else
					i++;
			}
			Add(triangles, v[0], v[1], v[2]);
		}

		// A convex corner whose triangle holds no other corner (corners at the same place, as a cut's two
		// ends, do not count).
		private static bool IsEar(List<TriangulationPoint> v, TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
		{
			if (Cross(a, b, c) <= Epsilon)
				return false;
			foreach (TriangulationPoint p in v)
			{
				if (Same(p, a) || Same(p, b) || Same(p, c))
					continue;
				if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0)
					return false;
			}
			return true;
		}

		private static bool Same(TriangulationPoint p, TriangulationPoint q)
		{
			return p.X == q.X && p.Y == q.Y;
		}

		private static void Split(IList<DelaunayTriangle> triangles, TriangulationPoint point)
		{
			for (int i = 0; i < triangles.Count; i++)
			{
				FixedArray3<TriangulationPoint> t = triangles[i].Points;
				if (Cross(t._0, t._1, point) < 0 || Cross(t._1, t._2, point) < 0 || Cross(t._2, t._0, point) < 0)
					continue;
				triangles.RemoveAt(i);
				Add(triangles, t._0, t._1, point);
				Add(triangles, t._1, t._2, point);
				Add(triangles, t._2, t._0, point);
				return;
			}
		}

		// Flat triangles (a point on an edge) are left out.
		private static void Add(IList<DelaunayTriangle> triangles, TriangulationPoint a, TriangulationPoint b, TriangulationPoint c)
		{
			if (Cross(a, b, c) > Epsilon)
				triangles.Add(new DelaunayTriangle(a, b, c));
		}
	}
}
