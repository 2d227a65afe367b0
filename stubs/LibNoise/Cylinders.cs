// Replacement for the noise library's Cylinders generator: concentric cylinders around the y axis,
// 1 on each wall and -1 halfway between.
using System;

namespace LibNoise
{
	public class Cylinders : IModule
	{
		public double Frequency = 1;

		public double GetValue(double x, double y, double z)
		{
			double d = Math.Sqrt(x * x + z * z) * Frequency;
			double f = d - Math.Floor(d);
			return 1 - Math.Min(f, 1 - f) * 4;
		}
	}
}
