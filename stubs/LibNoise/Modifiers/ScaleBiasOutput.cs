// Replacement for the noise library's ScaleBiasOutput modifier: its source times Scale plus Bias.
using System;

namespace LibNoise.Modifiers
{
	public class ScaleBiasOutput : IModule
	{
		public IModule SourceModule;
		public double Scale = 1;
		public double Bias;

		public ScaleBiasOutput(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return SourceModule.GetValue(x, y, z) * Scale + Bias;
		}
	}
}
