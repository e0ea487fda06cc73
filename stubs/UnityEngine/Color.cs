// Stand-in for the engine's Color: an RGBA colour of floats with the engine's named colours and operators.
using System.Globalization;

namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}

		public static Color blue { get { return new Color(0f, 0f, 1f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f, 1f); } }

		public float grayscale { get { return 0.299f * r + 0.587f * g + 0.114f * b; } }

		public static Color Lerp(Color a, Color b, float t)
		{
			return LerpUnclamped(a, b, Mathf.Clamp01(t));
		}

		public static Color LerpUnclamped(Color a, Color b, float t)
		{
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		// As the engine: equal when the difference, taken as a 4D vector, is shorter than 1e-5.
		public static bool operator ==(Color lhs, Color rhs)
		{
			float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
			return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
		}

		public static bool operator !=(Color lhs, Color rhs) { return !(lhs == rhs); }

		public override bool Equals(object other)
		{
			if (!(other is Color))
				return false;
			Color c = (Color)other;
			return r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
		}

		public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
		}
	}
}
