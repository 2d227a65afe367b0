// Replacement for the noise library's Voronoi generator: cells around seeded points, each cell
// one value, optionally plus the distance to its point.
using System;

namespace LibNoise
{
	public class Voronoi : IModule
	{
		public double Frequency = 1;
		public double Displacement = 1;
		public bool DistanceEnabled;
		public int Seed;

		public double GetValue(double x, double y, double z)
		{
			x *= Frequency;
			y *= Frequency;
			z *= Frequency;
			int cx = NoiseMath.Floor(x);
			int cy = NoiseMath.Floor(y);
			int cz = NoiseMath.Floor(z);
			double best = double.MaxValue;
			double px = 0, py = 0, pz = 0;
			int bx = 0, by = 0, bz = 0;
			for (int k = cz - 1; k <= cz + 1; k++)
			{
				for (int j = cy - 1; j <= cy + 1; j++)
				{
					for (int i = cx - 1; i <= cx + 1; i++)
					{
						// Each cell's point lies somewhere inside the cell, placed by the seed.
						uint h = NoiseMath.Hash(i, j, k, Seed);
						double sx = i + (h & 1023) / 1024.0;
						double sy = j + ((h >> 10) & 1023) / 1024.0;
						double sz = k + ((h >> 20) & 1023) / 1024.0;
						double d = (sx - x) * (sx - x) + (sy - y) * (sy - y) + (sz - z) * (sz - z);
						if (d < best)
						{
							best = d;
							px = sx;
							py = sy;
							pz = sz;
							bx = i;
							by = j;
							bz = k;
						}
					}
				}
			}
			double value = 0;
			if (DistanceEnabled)
			{
				value = Math.Sqrt((px - x) * (px - x) + (py - y) * (py - y) + (pz - z) * (pz - z)) * Math.Sqrt(3) - 1;
			}
			return value + Displacement * NoiseMath.CellValue(bx, by, bz, Seed + 3);
		}
	}
}
