// Stand-in for the engine's UnityEngine.Mathf: real float maths, no engine behind it.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f)
		{
			return (float)Math.Sin(f);
		}

		public static float Cos(float f)
		{
			return (float)Math.Cos(f);
		}

		public static float Tan(float f)
		{
			return (float)Math.Tan(f);
		}

		public static float Asin(float f)
		{
			return (float)Math.Asin(f);
		}

		public static float Acos(float f)
		{
			return (float)Math.Acos(f);
		}

		public static float Atan(float f)
		{
			return (float)Math.Atan(f);
		}

		public static float Atan2(float y, float x)
		{
			return (float)Math.Atan2(y, x);
		}

		public static float Sqrt(float f)
		{
			return (float)Math.Sqrt(f);
		}

		public static float Abs(float f)
		{
			return Math.Abs(f);
		}

		public static int Abs(int value)
		{
			return Math.Abs(value);
		}

		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}

		public static float Min(params float[] values)
		{
			if (values.Length == 0)
			{
				return 0f;
			}
			float result = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] < result)
				{
					result = values[i];
				}
			}
			return result;
		}

		public static int Min(int a, int b)
		{
			return a < b ? a : b;
		}

		public static int Min(params int[] values)
		{
			if (values.Length == 0)
			{
				return 0;
			}
			int result = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] < result)
				{
					result = values[i];
				}
			}
			return result;
		}

		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}

		public static float Max(params float[] values)
		{
			if (values.Length == 0)
			{
				return 0f;
			}
			float result = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] > result)
				{
					result = values[i];
				}
			}
			return result;
		}

		public static int Max(int a, int b)
		{
			return a > b ? a : b;
		}

		public static int Max(params int[] values)
		{
			if (values.Length == 0)
			{
				return 0;
			}
			int result = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				if (values[i] > result)
				{
					result = values[i];
				}
			}
			return result;
		}

		public static float Pow(float f, float p)
		{
			return (float)Math.Pow(f, p);
		}

		public static float Exp(float power)
		{
			return (float)Math.Exp(power);
		}

		public static float Log(float f)
		{
			return (float)Math.Log(f);
		}

		public static float Log(float f, float p)
		{
			return (float)Math.Log(f, p);
		}

		public static float Log10(float f)
		{
			return (float)Math.Log10(f);
		}

		public static float Ceil(float f)
		{
			return (float)Math.Ceiling(f);
		}

		public static float Floor(float f)
		{
			return (float)Math.Floor(f);
		}

		public static float Round(float f)
		{
			return (float)Math.Round(f);
		}

		public static int CeilToInt(float f)
		{
			return (int)Math.Ceiling(f);
		}

		public static int FloorToInt(float f)
		{
			return (int)Math.Floor(f);
		}

		public static int RoundToInt(float f)
		{
			return (int)Math.Round(f);
		}

		public static float Sign(float f)
		{
			return f >= 0f ? 1f : -1f;
		}

		public static float Clamp(float value, float min, float max)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static int Clamp(int value, int min, int max)
		{
			if (value < min)
			{
				return min;
			}
			if (value > max)
			{
				return max;
			}
			return value;
		}

		public static float Clamp01(float value)
		{
			if (value < 0f)
			{
				return 0f;
			}
			if (value > 1f)
			{
				return 1f;
			}
			return value;
		}

		public static float Lerp(float a, float b, float t)
		{
			return a + (b - a) * Clamp01(t);
		}

		public static float LerpUnclamped(float a, float b, float t)
		{
			return a + (b - a) * t;
		}

		public static float InverseLerp(float a, float b, float value)
		{
			if (a == b)
			{
				return 0f;
			}
			return Clamp01((value - a) / (b - a));
		}

		public static float LerpAngle(float a, float b, float t)
		{
			return a + DeltaAngle(a, b) * Clamp01(t);
		}

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Math.Abs(target - current) <= maxDelta)
			{
				return target;
			}
			return current + Sign(target - current) * maxDelta;
		}

		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = t * t * (3f - 2f * t);
			return to * t + from * (1f - t);
		}

		public static bool Approximately(float a, float b)
		{
			return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
		}

		public static float Repeat(float t, float length)
		{
			return Clamp(t - Floor(t / length) * length, 0f, length);
		}

		public static float PingPong(float t, float length)
		{
			t = Repeat(t, length * 2f);
			return length - Math.Abs(t - length);
		}

		public static float DeltaAngle(float current, float target)
		{
			float delta = Repeat(target - current, 360f);
			if (delta > 180f)
			{
				delta -= 360f;
			}
			return delta;
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, Infinity, Time.deltaTime);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed)
		{
			return SmoothDamp(current, target, ref currentVelocity, smoothTime, maxSpeed, Time.deltaTime);
		}

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			// Critically damped spring, solved with a cheap approximation of exp(-omega * dt).
			smoothTime = Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime;
			float x = omega * deltaTime;
			float decay = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
			float originalTarget = target;
			float maxChange = maxSpeed * smoothTime;
			float change = Clamp(current - target, -maxChange, maxChange);
			target = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * decay;
			float result = target + (change + temp) * decay;
			if (originalTarget - current > 0f == result > originalTarget)
			{
				result = originalTarget;
				currentVelocity = 0f;
			}
			return result;
		}

		public static bool IsPowerOfTwo(int value)
		{
			return value > 0 && (value & (value - 1)) == 0;
		}

		public static int NextPowerOfTwo(int value)
		{
			value--;
			value |= value >> 1;
			value |= value >> 2;
			value |= value >> 4;
			value |= value >> 8;
			value |= value >> 16;
			return value + 1;
		}

		public static int ClosestPowerOfTwo(int value)
		{
			int next = NextPowerOfTwo(value);
			int previous = next >> 1;
			if (value - previous < next - value)
			{
				return previous;
			}
			return next;
		}

		private static readonly int[] perm = buildPermutation();

		private static int[] buildPermutation()
		{
			// Fixed shuffle from a small linear congruential generator, so the noise is the same on every run.
			int[] p = new int[512];
			for (int i = 0; i < 256; i++)
			{
				p[i] = i;
			}
			uint state = 0x2545F491u;
			for (int i = 255; i > 0; i--)
			{
				state = state * 1664525u + 1013904223u;
				int j = (int)((state >> 8) % (uint)(i + 1));
				int tmp = p[i];
				p[i] = p[j];
				p[j] = tmp;
			}
			for (int i = 0; i < 256; i++)
			{
				p[256 + i] = p[i];
			}
			return p;
		}

		private static float fade(float t)
		{
			return t * t * t * (t * (t * 6f - 15f) + 10f);
		}

		private static float grad(int hash, float x, float y)
		{
			switch (hash & 7)
			{
				case 0: return x + y;
				case 1: return -x + y;
				case 2: return x - y;
				case 3: return -x - y;
				case 4: return x;
				case 5: return -x;
				case 6: return y;
				default: return -y;
			}
		}

		public static float PerlinNoise(float x, float y)
		{
			float fx = (float)Math.Floor(x);
			float fy = (float)Math.Floor(y);
			int xi = (int)((long)fx & 255);
			int yi = (int)((long)fy & 255);
			x -= fx;
			y -= fy;
			float u = fade(x);
			float v = fade(y);
			int aa = perm[perm[xi] + yi];
			int ab = perm[perm[xi] + yi + 1];
			int ba = perm[perm[xi + 1] + yi];
			int bb = perm[perm[xi + 1] + yi + 1];
			float x1 = LerpUnclamped(grad(aa, x, y), grad(ba, x - 1f, y), u);
			float x2 = LerpUnclamped(grad(ab, x, y - 1f), grad(bb, x - 1f, y - 1f), u);
			float n = LerpUnclamped(x1, x2, v);
			return (n + 1f) * 0.5f;
		}
	}
}
