// Replacement for the noise library's Power modifier: the base source raised to the power source.
using System;

namespace LibNoise.Modifiers
{
	public class Power : IModule
	{
		public IModule BaseModule;
		public IModule PowerModule;

		public Power(IModule _baseModule, IModule _powerModule)
		{
			BaseModule = _baseModule;
			PowerModule = _powerModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return Math.Pow(BaseModule.GetValue(x, y, z), PowerModule.GetValue(x, y, z));
		}
	}
}
