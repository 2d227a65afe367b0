// Replacement for the noise library's ScaleInput modifier: samples its source at the point scaled by (X, Y, Z).
using System;

namespace LibNoise.Modifiers
{
	public class ScaleInput : IModule
	{
		public IModule SourceModule;
		public double X;
		public double Y;
		public double Z;

		public ScaleInput(IModule _sourceModule, double _x, double _y, double _z)
		{
			SourceModule = _sourceModule;
			X = _x;
			Y = _y;
			Z = _z;
		}

		public double GetValue(double x, double y, double z)
		{
			return SourceModule.GetValue(x * X, y * Y, z * Z);
		}
	}
}
