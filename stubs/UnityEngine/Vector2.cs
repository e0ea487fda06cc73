// Stand-in for the engine's Vector2: a 2D vector value with the engine's operators and helpers.
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public const float kEpsilon = 1E-05f;

		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0f, 0f); } }
		public static Vector2 one { get { return new Vector2(1f, 1f); } }
		public static Vector2 down { get { return new Vector2(0f, -1f); } }
		public static Vector2 right { get { return new Vector2(1f, 0f); } }

		public float magnitude { get { return Mathf.Sqrt(x * x + y * y); } }
		public float sqrMagnitude { get { return x * x + y * y; } }

		public Vector2 normalized
		{
			get
			{
				Vector2 v = new Vector2(x, y);
				v.Normalize();
				return v;
			}
		}

		public void Normalize()
		{
			float mag = magnitude;
			if (mag > kEpsilon)
				this = this / mag;
			else
				this = zero;
		}

		public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }
		public static float Dot(Vector2 lhs, Vector2 rhs) { return lhs.x * rhs.x + lhs.y * rhs.y; }
		public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }
		public static float SqrMagnitude(Vector2 a) { return a.x * a.x + a.y * a.y; }
		public static Vector2 Min(Vector2 lhs, Vector2 rhs) { return new Vector2(Mathf.Min(lhs.x, rhs.x), Mathf.Min(lhs.y, rhs.y)); }
		public static Vector2 Max(Vector2 lhs, Vector2 rhs) { return new Vector2(Mathf.Max(lhs.x, rhs.x), Mathf.Max(lhs.y, rhs.y)); }

		public static Vector2 ClampMagnitude(Vector2 vector, float maxLength)
		{
			if (vector.sqrMagnitude > maxLength * maxLength)
				return vector.normalized * maxLength;
			return vector;
		}

		public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Mathf.Infinity, Time.deltaTime);
		}

		public static Vector2 SmoothDamp(Vector2 current, Vector2 target, ref Vector2 currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Mathf.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			Vector2 change = current - target;
			Vector2 originalTo = target;
			float maxChange = maxSpeed * smoothTime;
			change = ClampMagnitude(change, maxChange);
			target = current - change;
			Vector2 temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			Vector2 output = target + (change + temp) * exp;
			if (Dot(originalTo - current, output - originalTo) > 0f)
			{
				output = originalTo;
				currentVelocity = (output - originalTo) / deltaTime;
			}
			return output;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator -(Vector2 a) { return new Vector2(-a.x, -a.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator *(float d, Vector2 a) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

		public static bool operator ==(Vector2 lhs, Vector2 rhs) { return SqrMagnitude(lhs - rhs) < kEpsilon * kEpsilon; }
		public static bool operator !=(Vector2 lhs, Vector2 rhs) { return !(lhs == rhs); }

		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

		public override bool Equals(object other)
		{
			if (!(other is Vector2))
				return false;
			Vector2 v = (Vector2)other;
			return x.Equals(v.x) && y.Equals(v.y);
		}

		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1})", x, y);
		}
	}
}
