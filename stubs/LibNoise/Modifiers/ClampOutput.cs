// Replacement for the noise library's ClampOutput modifier: its source held between the bounds.
using System;

namespace LibNoise.Modifiers
{
	public class ClampOutput : IModule
	{
		public IModule SourceModule;
		public double LowerBound = -1;
		public double UpperBound = 1;

		public void SetBounds(double _lowerBound, double _upperBound)
		{
			LowerBound = _lowerBound;
			UpperBound = _upperBound;
		}

		public ClampOutput(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return Math.Max(LowerBound, Math.Min(UpperBound, SourceModule.GetValue(x, y, z)));
		}
	}
}
