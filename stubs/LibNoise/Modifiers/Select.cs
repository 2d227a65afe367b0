// Replacement for the noise library's Select modifier: the second source where the control value
// lies within the bounds, the first elsewhere, eased across EdgeFalloff at each bound.
namespace LibNoise.Modifiers
{
	public class Select : IModule
	{
		public IModule ControlModule;
		public IModule SourceModule1;
		public IModule SourceModule2;
		private double edgeFalloff;

		public Select(IModule _controlModule, IModule _sourceModule1, IModule _sourceModule2)
		{
			ControlModule = _controlModule;
			SourceModule1 = _sourceModule1;
			SourceModule2 = _sourceModule2;
		}

		public double LowerBound { get; private set; } = -1;

		public double UpperBound { get; private set; } = 1;

		// Never more than half the bound range, so the two edges don't overlap.
		public double EdgeFalloff
		{
			get { return edgeFalloff; }
			set
			{
				double half = (UpperBound - LowerBound) / 2;
				edgeFalloff = value > half ? half : (value < 0 ? 0 : value);
			}
		}

		public void SetBounds(double _lowerBound, double _upperBound)
		{
			LowerBound = _lowerBound;
			UpperBound = _upperBound;
			EdgeFalloff = edgeFalloff;
		}

		public double GetValue(double x, double y, double z)
		{
			double control = ControlModule.GetValue(x, y, z);
			double f = edgeFalloff;
			if (f > 0)
			{
				if (control < LowerBound - f || control > UpperBound + f)
				{
					return SourceModule1.GetValue(x, y, z);
				}
				if (control < LowerBound + f)
				{
					return Mix(SourceModule1.GetValue(x, y, z), SourceModule2.GetValue(x, y, z), (control - (LowerBound - f)) / (2 * f));
				}
				if (control > UpperBound - f)
				{
					return Mix(SourceModule2.GetValue(x, y, z), SourceModule1.GetValue(x, y, z), (control - (UpperBound - f)) / (2 * f));
				}
				return SourceModule2.GetValue(x, y, z);
			}
			return control < LowerBound || control > UpperBound ? SourceModule1.GetValue(x, y, z) : SourceModule2.GetValue(x, y, z);
		}

		private static double Mix(double _a, double _b, double _t)
		{
			_t = _t * _t * (3 - 2 * _t);
			return _a + (_b - _a) * _t;
		}
	}
}
