// Replacement for the noise library's Blender: mixes the lower and upper sources by where the
// control value lies between LowerBound and UpperBound (optionally eased with a smooth step).
namespace LibNoise
{
	public class Blender : IModule
	{
		public IModule ControlModule;
		public IModule SourceModuleLower;
		public IModule SourceModuleUpper;
		public double LowerBound;
		public double UpperBound = 1;
		public bool SmoothStep;

		public double GetValue(double x, double y, double z)
		{
			double control = ControlModule.GetValue(x, y, z);
			double t = UpperBound != LowerBound ? (control - LowerBound) / (UpperBound - LowerBound) : (control < LowerBound ? 0 : 1);
			t = t < 0 ? 0 : (t > 1 ? 1 : t);
			if (SmoothStep)
			{
				t = t * t * (3 - 2 * t);
			}
			double lower = SourceModuleLower.GetValue(x, y, z);
			double upper = SourceModuleUpper.GetValue(x, y, z);
			return lower + (upper - lower) * t;
		}
	}
}
