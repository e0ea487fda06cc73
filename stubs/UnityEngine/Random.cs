// Stand-in for the engine's Random: a seeded generator with the engine's Range rules.
namespace UnityEngine
{
	public static class Random
	{
		static int s_Seed = System.Environment.TickCount;
		static System.Random s_Random = new System.Random(s_Seed);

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
	}
}
