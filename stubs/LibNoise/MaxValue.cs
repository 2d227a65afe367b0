// Replacement for the noise library's MaxValue: the larger of two sources.
using System;

namespace LibNoise
{
	public class MaxValue : IModule
	{
		public IModule SourceModule1;
		public IModule SourceModule2;

		public double GetValue(double x, double y, double z)
		{
			return Math.Max(SourceModule1.GetValue(x, y, z), SourceModule2.GetValue(x, y, z));
		}
	}
}
