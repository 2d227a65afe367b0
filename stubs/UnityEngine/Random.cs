// Stand-in for the engine's UnityEngine.Random: one seeded System.Random, same on every run.
using System;

namespace UnityEngine
{
	public static class Random
	{
		private static int currentSeed;
		private static System.Random rng = new System.Random(0);

		public static void InitState(int seed)
		{
			currentSeed = seed;
			rng = new System.Random(seed);
		}

		public static int seed
		{
			get { return currentSeed; }
			set { InitState(value); }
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

		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = (float)(rng.NextDouble() * 2.0 * Math.PI);
				float radius = (float)Math.Sqrt(value);
				return new Vector2((float)Math.Cos(angle) * radius, (float)Math.Sin(angle) * radius);
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f);
				float angle = (float)(rng.NextDouble() * 2.0 * Math.PI);
				float r = (float)Math.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3((float)Math.Cos(angle) * r, (float)Math.Sin(angle) * r, z);
			}
		}

		public static Vector3 insideUnitSphere => onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0);

		public static Quaternion rotation
		{
			get
			{
				// Uniformly distributed unit quaternion from three uniform numbers.
				double u1 = rng.NextDouble();
				double u2 = rng.NextDouble() * 2.0 * Math.PI;
				double u3 = rng.NextDouble() * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1);
				double b = Math.Sqrt(u1);
				return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
			}
		}

		public static Color ColorHSV()
		{
			Color c = Color.HSVToRGB(value, value, value, true);
			c.a = 1f;
			return c;
		}
	}
}
