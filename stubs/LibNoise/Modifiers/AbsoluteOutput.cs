// Replacement for the noise library's AbsoluteOutput modifier: the absolute value of its source.
using System;

namespace LibNoise.Modifiers
{
	public class AbsoluteOutput : IModule
	{
		public IModule SourceModule;

		public AbsoluteOutput(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return Math.Abs(SourceModule.GetValue(x, y, z));
		}
	}
}
