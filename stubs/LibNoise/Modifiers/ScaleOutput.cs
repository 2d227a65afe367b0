// Replacement for the noise library's ScaleOutput modifier: multiplies its source by Scale.
using System;

namespace LibNoise.Modifiers
{
	public class ScaleOutput : IModule
	{
		public IModule SourceModule;
		public double Scale;

		public ScaleOutput(IModule _sourceModule, double _scale)
		{
			SourceModule = _sourceModule;
			Scale = _scale;
		}

		public double GetValue(double x, double y, double z)
		{
			return SourceModule.GetValue(x, y, z) * Scale;
		}
	}
}
