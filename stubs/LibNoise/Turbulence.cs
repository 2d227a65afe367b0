// Replacement for the noise library's Turbulence modifier: moves each input point by three
// gradient noises (Roughness octaves at Frequency) scaled by Power, then samples the source there.
namespace LibNoise
{
	public class Turbulence : IModule
	{
		public IModule SourceModule;
		public double Frequency = 1;
		public double Power = 1;
		public int Roughness = 3;
		public int Seed;

		public Turbulence(IModule _sourceModule)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return NoiseMath.Turbulent(SourceModule, x, y, z, Frequency, Power, Roughness, Seed, null);
		}
	}
}
