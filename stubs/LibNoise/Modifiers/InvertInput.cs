// Replacement for the noise library's InvertInput modifier: samples its source at the mirrored point.
using System;

namespace LibNoise.Modifiers
{
	public class InvertInput : IModule
	{
		public IModule SourceModule;

		public InvertInput(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return SourceModule.GetValue(-x, -y, -z);
		}
	}
}
