// Stand-in for Clipper 5's IntPoint: a point on the integer grid; equal when both coordinates are.
namespace ClipperLib
{
	public struct IntPoint
	{
		public long X;
		public long Y;

		public IntPoint(long X, long Y)
		{
			this.X = X;
			this.Y = Y;
		}

		public IntPoint(double x, double y)
		{
			X = (long)x;
			Y = (long)y;
		}

		public override bool Equals(object obj)
		{
			return obj is IntPoint && ((IntPoint)obj).X == X && ((IntPoint)obj).Y == Y;
		}

		public override int GetHashCode()
		{
			return X.GetHashCode() * 31 + Y.GetHashCode();
		}
	}
}
