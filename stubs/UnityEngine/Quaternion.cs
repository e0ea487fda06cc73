// Stand-in for the engine's Quaternion: a rotation value (Euler order z, x, y as in the engine).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion
	{
		public const float kEpsilon = 1E-06f;

		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

		public Vector3 eulerAngles
		{
			get
			{
				float m00 = 1f - 2f * (y * y + z * z);
				float m02 = 2f * (x * z + w * y);
				float m10 = 2f * (x * y + w * z);
				float m11 = 1f - 2f * (x * x + z * z);
				float m12 = 2f * (y * z - w * x);
				float m20 = 2f * (x * z - w * y);
				float m22 = 1f - 2f * (x * x + y * y);
				float sx = Mathf.Clamp(-m12, -1f, 1f);
				float ex = Mathf.Asin(sx);
				float ey, ez;
				if (Mathf.Abs(sx) < 0.99999f)
				{
					ey = Mathf.Atan2(m02, m22);
					ez = Mathf.Atan2(m10, m11);
				}
				else
				{
					ey = Mathf.Atan2(-m20, m00);
					ez = 0f;
				}
				return new Vector3(MakePositive(ex * Mathf.Rad2Deg), MakePositive(ey * Mathf.Rad2Deg), MakePositive(ez * Mathf.Rad2Deg));
			}
			set
			{
				this = Euler(value);
			}
		}

		static float MakePositive(float angle)
		{
			angle = angle % 360f;
			if (angle < 0f)
				angle += 360f;
			return angle + 0f;
		}

		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			float half = angle * Mathf.Deg2Rad * 0.5f;
			float s = Mathf.Sin(half);
			return new Quaternion(n.x * s, n.y * s, n.z * s, Mathf.Cos(half));
		}

		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 f = forward.normalized;
			// A zero forward gives identity silently here; the engine also returns identity but
			// logs that the look rotation viewing vector is zero.
			if (f == Vector3.zero)
				return identity;
			Vector3 r = Vector3.Cross(upwards, f).normalized;
			if (r == Vector3.zero)
				return FromToRotation(Vector3.forward, f);
			Vector3 u = Vector3.Cross(f, r);
			return FromMatrix(r.x, u.x, f.x, r.y, u.y, f.y, r.z, u.z, f.z);
		}

		// Rotation from the 3x3 matrix given by rows.
		internal static Quaternion FromMatrix(float m00, float m01, float m02, float m10, float m11, float m12, float m20, float m21, float m22)
		{
			float trace = m00 + m11 + m22;
			Quaternion q;
			if (trace > 0f)
			{
				float s = Mathf.Sqrt(trace + 1f) * 2f;
				q = new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
			}
			else if (m00 > m11 && m00 > m22)
			{
				float s = Mathf.Sqrt(1f + m00 - m11 - m22) * 2f;
				q = new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
			}
			else if (m11 > m22)
			{
				float s = Mathf.Sqrt(1f + m11 - m00 - m22) * 2f;
				q = new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
			}
			else
			{
				float s = Mathf.Sqrt(1f + m22 - m00 - m11) * 2f;
				q = new Quaternion((m02 + m20) / s, (m12 + m21) / s, 0.25f * s, (m10 - m01) / s);
			}
			return Normalize(q);
		}

		public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
		{
			Vector3 from = fromDirection.normalized;
			Vector3 to = toDirection.normalized;
			Vector3 axis = Vector3.Cross(from, to);
			if (axis.sqrMagnitude < 1E-10f)
			{
				if (Vector3.Dot(from, to) >= 0f)
					return identity;
				axis = Vector3.Cross(Vector3.right, from);
				if (axis.sqrMagnitude < 1E-10f)
					axis = Vector3.Cross(Vector3.up, from);
				return AngleAxis(180f, axis);
			}
			return AngleAxis(Vector3.Angle(from, to), axis);
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
		}

		public static float Dot(Quaternion a, Quaternion b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		}

		static Quaternion Normalize(Quaternion q)
		{
			float mag = Mathf.Sqrt(Dot(q, q));
			if (mag < Mathf.Epsilon)
				return identity;
			return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			float x2 = rotation.x * 2f;
			float y2 = rotation.y * 2f;
			float z2 = rotation.z * 2f;
			float xx = rotation.x * x2;
			float yy = rotation.y * y2;
			float zz = rotation.z * z2;
			float xy = rotation.x * y2;
			float xz = rotation.x * z2;
			float yz = rotation.y * z2;
			float wx = rotation.w * x2;
			float wy = rotation.w * y2;
			float wz = rotation.w * z2;
			return new Vector3(
				(1f - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z,
				(xy + wz) * point.x + (1f - (xx + zz)) * point.y + (yz - wx) * point.z,
				(xz - wy) * point.x + (yz + wx) * point.y + (1f - (xx + yy)) * point.z);
		}

		public static bool operator ==(Quaternion lhs, Quaternion rhs) { return Dot(lhs, rhs) > 1f - kEpsilon; }
		public static bool operator !=(Quaternion lhs, Quaternion rhs) { return !(lhs == rhs); }

		public override bool Equals(object other)
		{
			if (!(other is Quaternion))
				return false;
			Quaternion q = (Quaternion)other;
			return x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
		}
	}
}
