// Stand-in for the engine's Random: a seeded generator with the engine's Range rules.
namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = System.Environment.TickCount;
		static System.Random s_Random = new System.Random(s_Seed);

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_Random = new System.Random(seed);
		}

		// In [0, 1], both ends included.
		public static float value
		{
			get { return (float)(s_Random.Next(0x1000001) / (double)0x1000000); }
		}

		// Float range: min and max both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// Int range: min included, max excluded (if max < min, the range is (max, min]).
		public static int Range(int min, int max)
		{
			if (min < max)
				return min + s_Random.Next(max - min);
			if (min > max)
				return min - s_Random.Next(min - max);
			return min;
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, Mathf.PI * 2f);
				float radius = Mathf.Sqrt(value);
				return new Vector2(Mathf.Cos(angle) * radius, Mathf.Sin(angle) * radius);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = Range(0f, Mathf.PI * 2f);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(angle) * r, Mathf.Sin(angle) * r, z);
			}
		}

		public static Vector3 insideUnitSphere
		{
			get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); }
		}
	}
}
