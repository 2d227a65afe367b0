/*
 * Deterministic pseudo-random generator whose state is four 32-bit words. SetSeed mixes the seed
 * into the first word and resets the other three to fixed constants, and every draw advances the
 * words with a xorshift-style shift and XOR step. NextInt() yields a non-negative int, NextDouble
 * scales it into [0, 1), and the range methods build on these two, so equal seeds give equal
 * sequences.
 */
namespace WorldGenerationEngine.Utils
{
    using System;
    using UnityEngine;
    public class RandomNumberGenerator
    {
        /// <summary>
        /// Two draws from the seed, forced odd by /2*2+1, weight the coordinates shifted left by
        /// four, and the sum is XORed with the seed; integer overflow wraps.
        /// </summary>
        public static RandomNumberGenerator RandomFromSeedOnPos(int x, int y, int seed)
        {
            var rng = new RandomNumberGenerator(seed);
            var factor1 = rng.NextInt() / 2 * 2 + 1;
            var factor2 = rng.NextInt() / 2 * 2 + 1;
            return new RandomNumberGenerator(((x << 4) * factor1 + (y << 4) * factor2) ^ seed);
        }

        /// <summary>
        /// Source of seeds for the parameterless constructor, started from the tick count, so those
        /// instances differ between runs.
        /// </summary>
        private static readonly RandomNumberGenerator seedRng = new RandomNumberGenerator(Environment.TickCount);
        private const double UNIT_INT = 1.0 / (int.MaxValue + 1.0);
        private const double UNIT_UINT = 1.0 / (uint.MaxValue + 1.0);

        private const uint V2 = 5101982u;
        private const uint V3 = 5172015u;
        private const uint V4 = 11221985u;

        private uint v1, v2, v3, v4;

        public RandomNumberGenerator()
        {
            SetSeed(seedRng.NextInt());
        }

        public RandomNumberGenerator(int seed)
        {
            this.SetSeed(seed);
        }

        public RandomNumberGenerator SetState(int seed)
        {
            SetSeed(seed);
            return this;
        }

        public void SetSeed(int seed)
        {
            v1 = (uint)(seed * 1431655781 + seed * 1183186591 + seed * 622729787 + seed * 338294347);
            v2 = V2;
            v3 = V3;
            v4 = V4;
        }

        public int NextInt(int min, int max)
        {
            if (min > max)
            {
                var tmp = min;
                min = max;
                max = tmp;
            }

            var t = v1 ^ (v1 << 11);
            v1 = v2;
            v2 = v3;
            v3 = v4;

            var diff = max - min;
            // The result lies in [min, max): for NextInt(0, 100) the masked draw times 2^-31 stays
            // below 1, so the most it can give is 99. When max - min overflows to a negative
            // value, the full unsigned draw and a long range are used instead.
            return diff < 0
                ? min + (int)((v4 = (v4 ^ (v4 >> 19)) ^ (t ^ (t >> 8))) * UNIT_UINT * ((long)max - min))
                : min + (int)(UNIT_INT * (int.MaxValue & (int)(v4 = (v4 ^ (v4 >> 19)) ^ (t ^ (t >> 8)))) * diff);
        }

        public float NextFloat(float min, float max)
        {
            return min + (max - min) * (float)NextDouble();
        }

        public int NextInt()
        {
            var t = v1 ^ (v1 << 11);
            v1 = v2;
            v2 = v3;
            v3 = v4;

            return int.MaxValue & (int)(v4 = (v4 ^ (v4 >> 19)) ^ (t ^ (t >> 8)));
        }

        public double NextDouble()
        {
            return UNIT_INT * NextInt();
        }

        public float NextFloat()
        {
            return (float)NextDouble();
        }

        public int Range(int min, int max)
        {
            return NextInt(min, max);
        }

        public float Range(float min, float max)
        {
            return NextFloat(min, max);
        }
    }
}
