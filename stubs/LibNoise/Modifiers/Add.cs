// Replacement for the noise library's Add modifier: the sum of two sources.
using System;

namespace LibNoise.Modifiers
{
	public class Add : IModule
	{
		public IModule SourceModule1;
		public IModule SourceModule2;

		public Add(IModule _sourceModule1, IModule _sourceModule2)
		{
			SourceModule1 = _sourceModule1;
			SourceModule2 = _sourceModule2;
		}

		public double GetValue(double x, double y, double z)
		{
			return SourceModule1.GetValue(x, y, z) + SourceModule2.GetValue(x, y, z);
		}
	}
}
