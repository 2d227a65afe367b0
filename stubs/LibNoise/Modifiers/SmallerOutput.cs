// Replacement for the noise library's SmallerOutput modifier: the smaller of two sources.
using System;

namespace LibNoise.Modifiers
{
	public class SmallerOutput : IModule
	{
		public IModule SourceModule1;
		public IModule SourceModule2;

		public SmallerOutput(IModule _sourceModule1, IModule _sourceModule2)
		{
			SourceModule1 = _sourceModule1;
			SourceModule2 = _sourceModule2;
		}

		public double GetValue(double x, double y, double z)
		{
			return Math.Min(SourceModule1.GetValue(x, y, z), SourceModule2.GetValue(x, y, z));
		}
	}
}
