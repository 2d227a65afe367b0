// Replacement for the noise library's Spheres generator: concentric shells around the origin,
// 1 on each shell and -1 halfway between.
using System;

namespace LibNoise
{
	public class Spheres : IModule
	{
		public double Frequency = 1;

		public double GetValue(double x, double y, double z)
		{
			double d = Math.Sqrt(x * x + y * y + z * z) * Frequency;
			double f = d - Math.Floor(d);
			return 1 - Math.Min(f, 1 - f) * 4;
		}
	}
}
