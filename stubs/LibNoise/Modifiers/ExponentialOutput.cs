// Replacement for the noise library's ExponentialOutput modifier: maps its source from [-1, 1] to [0, 1], raises it to Exponent and maps it back.
using System;

namespace LibNoise.Modifiers
{
	public class ExponentialOutput : IModule
	{
		public IModule SourceModule;
		public double Exponent;

		public ExponentialOutput(IModule _sourceModule, double _exponent)
		{
			SourceModule = _sourceModule;
			Exponent = _exponent;
		}

		public double GetValue(double x, double y, double z)
		{
			return Math.Pow(Math.Abs((SourceModule.GetValue(x, y, z) + 1) / 2), Exponent) * 2 - 1;
		}
	}
}
