// Replacement for the noise library's InvertOutput modifier: its source with the sign flipped.
using System;

namespace LibNoise.Modifiers
{
	public class InvertOutput : IModule
	{
		public IModule SourceModule;

		public InvertOutput(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return -SourceModule.GetValue(x, y, z);
		}
	}
}
