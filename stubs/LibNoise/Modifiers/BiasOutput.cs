// Replacement for the noise library's BiasOutput modifier: adds Bias to its source.
using System;

namespace LibNoise.Modifiers
{
	public class BiasOutput : IModule
	{
		public IModule SourceModule;
		public double Bias;

		public BiasOutput(IModule _sourceModule, double _bias)
		{
			SourceModule = _sourceModule;
			Bias = _bias;
		}

		public double GetValue(double x, double y, double z)
		{
			return SourceModule.GetValue(x, y, z) + Bias;
		}
	}
}
