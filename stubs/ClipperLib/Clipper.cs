// Stand-in for Clipper 5's Clipper: OffsetPaths hands the offset to the Clipper2 package (Clipper2Lib).
using System.Collections.Generic;

namespace ClipperLib
{
	public class Clipper
	{
		// The paths are closed and the corners mitred: the only EndType and JoinType there are here.
		public static List<List<IntPoint>> OffsetPaths(List<List<IntPoint>> polys, double delta, JoinType jointype, EndType endtype, double MiterLimit)
		{
			var paths = new Clipper2Lib.Paths64();
			foreach (List<IntPoint> poly in polys)
			{
				var path = new Clipper2Lib.Path64();
				foreach (IntPoint point in poly)
					path.Add(new Clipper2Lib.Point64(point.X, point.Y));
				paths.Add(path);
			}

			var result = new List<List<IntPoint>>();
			foreach (Clipper2Lib.Path64 path in Clipper2Lib.Clipper.InflatePaths(paths, delta, Clipper2Lib.JoinType.Miter, Clipper2Lib.EndType.Polygon, MiterLimit))
			{
				var poly = new List<IntPoint>();
				foreach (Clipper2Lib.Point64 point in path)
					poly.Add(new IntPoint(point.X, point.Y));
				result.Add(poly);
			}
			return result;
		}
	}
}
