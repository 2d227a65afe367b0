// Replacement for the noise library's Constant module: the same value everywhere.
namespace LibNoise.Modifiers
{
	public class Constant : IModule
	{
		public double Value;

		public Constant(double _value)
		{
			Value = _value;
		}

		public double GetValue(double x, double y, double z)
		{
			return Value;
		}
	}
}
