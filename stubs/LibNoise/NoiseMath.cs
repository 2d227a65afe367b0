// Replacement for the noise library's core: seeded gradient coherent noise on an integer lattice,
// with the easing curves and the per-cell hash the generators share.
using System;

namespace LibNoise
{
	internal static class NoiseMath
	{
		// The twelve edge directions of a cube.
		private static readonly double[] gradients =
		{
			1, 1, 0, -1, 1, 0, 1, -1, 0, -1, -1, 0,
			1, 0, 1, -1, 0, 1, 1, 0, -1, -1, 0, -1,
			0, 1, 1, 0, -1, 1, 0, 1, -1, 0, -1, -1
		};

		public static int Floor(double _v)
		{
			return _v >= 0 ? (int)_v : (int)_v - 1;
		}

		public static double Ease(double _t, NoiseQuality _quality)
		{
			switch (_quality)
			{
				case NoiseQuality.Low:
					return _t;
				case NoiseQuality.High:
					return _t * _t * _t * (_t * (_t * 6 - 15) + 10);
				default:
					return _t * _t * (3 - 2 * _t);
			}
		}

		public static double Lerp(double _a, double _b, double _t)
		{
			return _a + (_b - _a) * _t;
		}

		public static uint Hash(int _x, int _y, int _z, int _seed)
		{
			uint h = (uint)_x * 73856093u ^ (uint)_y * 19349663u ^ (uint)_z * 83492791u ^ (uint)_seed * 2654435761u;
			h ^= h >> 16;
			h *= 0x7feb352du;
			h ^= h >> 15;
			h *= 0x846ca68bu;
			h ^= h >> 16;
			return h;
		}

		// A value in [-1, 1] for one lattice cell.
		public static double CellValue(int _x, int _y, int _z, int _seed)
		{
			return Hash(_x, _y, _z, _seed) / (double)uint.MaxValue * 2.0 - 1.0;
		}

		public static double GradientDot(uint _hash, double _dx, double _dy, double _dz)
		{
			int g = (int)(_hash % 12) * 3;
			return gradients[g] * _dx + gradients[g + 1] * _dy + gradients[g + 2] * _dz;
		}

		// Gradient noise in about [-1, 1]. The lattice hash comes from _perm (a seeded permutation
		// table of 512 entries) when given, else from the seed.
		public static double GradientNoise(double _x, double _y, double _z, int _seed, NoiseQuality _quality, int[] _perm = null)
		{
			int x0 = Floor(_x);
			int y0 = Floor(_y);
			int z0 = Floor(_z);
			double fx = _x - x0;
			double fy = _y - y0;
			double fz = _z - z0;
			double sx = Ease(fx, _quality);
			double sy = Ease(fy, _quality);
			double sz = Ease(fz, _quality);
			double n000 = GradientDot(LatticeHash(x0, y0, z0, _seed, _perm), fx, fy, fz);
			double n100 = GradientDot(LatticeHash(x0 + 1, y0, z0, _seed, _perm), fx - 1, fy, fz);
			double n010 = GradientDot(LatticeHash(x0, y0 + 1, z0, _seed, _perm), fx, fy - 1, fz);
			double n110 = GradientDot(LatticeHash(x0 + 1, y0 + 1, z0, _seed, _perm), fx - 1, fy - 1, fz);
			double n001 = GradientDot(LatticeHash(x0, y0, z0 + 1, _seed, _perm), fx, fy, fz - 1);
			double n101 = GradientDot(LatticeHash(x0 + 1, y0, z0 + 1, _seed, _perm), fx - 1, fy, fz - 1);
			double n011 = GradientDot(LatticeHash(x0, y0 + 1, z0 + 1, _seed, _perm), fx, fy - 1, fz - 1);
			double n111 = GradientDot(LatticeHash(x0 + 1, y0 + 1, z0 + 1, _seed, _perm), fx - 1, fy - 1, fz - 1);
			double y0v = Lerp(Lerp(n000, n100, sx), Lerp(n010, n110, sx), sy);
			double y1v = Lerp(Lerp(n001, n101, sx), Lerp(n011, n111, sx), sy);
			return Lerp(y0v, y1v, sz);
		}

		private static uint LatticeHash(int _x, int _y, int _z, int _seed, int[] _perm)
		{
			if (_perm == null)
			{
				return Hash(_x, _y, _z, _seed);
			}
			return (uint)_perm[_perm[_perm[_x & 255] + (_y & 255)] + (_z & 255)];
		}

		// A permutation of 0..255, repeated once, shuffled by the seed.
		public static int[] Permutation(int _seed)
		{
			int[] perm = new int[512];
			for (int i = 0; i < 256; i++)
			{
				perm[i] = i;
			}
			for (int i = 255; i > 0; i--)
			{
				int j = (int)(Hash(i, 0, 0, _seed) % (uint)(i + 1));
				int t = perm[i];
				perm[i] = perm[j];
				perm[j] = t;
			}
			for (int i = 0; i < 256; i++)
			{
				perm[i + 256] = perm[i];
			}
			return perm;
		}

		// Sum of octaves: each octave at Lacunarity times the frequency and Persistence times the
		// amplitude of the one before, with its own seed. Billow folds each octave (2|n| - 1).
		public static double Fractal(double _x, double _y, double _z, double _frequency, double _lacunarity, double _persistence, int _octaves, int _seed, NoiseQuality _quality, int[] _perm, bool _billow)
		{
			double value = 0;
			double amplitude = 1;
			_x *= _frequency;
			_y *= _frequency;
			_z *= _frequency;
			for (int i = 0; i < _octaves; i++)
			{
				double signal = GradientNoise(_x, _y, _z, _seed + i, _quality, _perm);
				if (_billow)
				{
					signal = 2 * Math.Abs(signal) - 1;
				}
				value += signal * amplitude;
				_x *= _lacunarity;
				_y *= _lacunarity;
				_z *= _lacunarity;
				amplitude *= _persistence;
			}
			return value;
		}

		// Ridged multifractal: each octave is (1 - |n|)^2, weighted by the octave before it, so
		// ridges get sharper detail than valleys; the result is in about [-1, 1].
		public static double Ridged(double _x, double _y, double _z, double _frequency, double _lacunarity, int _octaves, int _seed, NoiseQuality _quality, int[] _perm)
		{
			double value = 0;
			double weight = 1;
			double octaveFrequency = 1;
			double total = 0;
			_x *= _frequency;
			_y *= _frequency;
			_z *= _frequency;
			for (int i = 0; i < _octaves; i++)
			{
				double signal = 1 - Math.Abs(GradientNoise(_x, _y, _z, _seed + i, _quality, _perm));
				signal *= signal * weight;
				weight = Math.Max(0, Math.Min(1, signal * 2));
				// Higher octaves count less; a lacunarity of 1 or less keeps every octave at 1.
				double spectral = octaveFrequency > 1 ? 1 / octaveFrequency : 1;
				value += signal * spectral;
				total += spectral;
				octaveFrequency *= _lacunarity;
				_x *= _lacunarity;
				_y *= _lacunarity;
				_z *= _lacunarity;
			}
			return total > 0 ? value / total * 2 - 1 : 0;
		}

		// Samples _source at the point moved by three fractal noises (Roughness octaves at
		// _frequency, seeds _seed.._seed+2) scaled by _power.
		public static double Turbulent(IModule _source, double _x, double _y, double _z, double _frequency, double _power, int _roughness, int _seed, int[] _perm)
		{
			double dx = Fractal(_x + 0.19, _y + 0.31, _z + 0.53, _frequency, 2, 0.5, _roughness, _seed, NoiseQuality.Standard, _perm, false);
			double dy = Fractal(_x + 0.67, _y + 0.23, _z + 0.41, _frequency, 2, 0.5, _roughness, _seed + 1, NoiseQuality.Standard, _perm, false);
			double dz = Fractal(_x + 0.29, _y + 0.71, _z + 0.13, _frequency, 2, 0.5, _roughness, _seed + 2, NoiseQuality.Standard, _perm, false);
			return _source.GetValue(_x + dx * _power, _y + dy * _power, _z + dz * _power);
		}
	}
}
