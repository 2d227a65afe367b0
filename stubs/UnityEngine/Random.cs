// Stand-in for the engine's UnityEngine.Random: one seeded System.Random, same on every run.
namespace UnityEngine
{
	public static class Random
	{
		private static int currentSeed;
		/// <summary>
		/// The fixed seed 0 makes every run repeat until InitState, while Unity seeds from an
		/// arbitrary value at startup.
		/// </summary>
		private static System.Random rng = new System.Random(0);

		public static void InitState(int seed)
		{
			currentSeed = seed;
			rng = new System.Random(seed);
		}

		// 0..1 with both ends included.
		public static float value => (float)(rng.Next(int.MaxValue) / (double)(int.MaxValue - 1));

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			if (minInclusive < maxExclusive)
			{
				return rng.Next(minInclusive, maxExclusive);
			}
			if (minInclusive > maxExclusive)
			{
				return minInclusive - rng.Next(0, minInclusive - maxExclusive);
			}
			return minInclusive;
		}
	}
}
