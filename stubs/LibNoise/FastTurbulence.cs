// Replacement for the noise library's FastTurbulence modifier: Turbulence with the fast lattice.
namespace LibNoise
{
	public class FastTurbulence : FastNoiseBasis, IModule
	{
		public IModule SourceModule;
		public double Frequency = 1;
		public double Power = 1;
		public int Roughness = 3;

		public FastTurbulence(IModule _sourceModule) : base(0)
		{
			SourceModule = _sourceModule;
		}

		public double GetValue(double x, double y, double z)
		{
			return NoiseMath.Turbulent(SourceModule, x, y, z, Frequency, Power, Roughness, Seed, Permutation);
		}
	}
}
