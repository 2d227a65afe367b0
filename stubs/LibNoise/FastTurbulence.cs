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
			double dx = NoiseMath.Fractal(x + 0.19, y + 0.31, z + 0.53, Frequency, 2, 0.5, Roughness, Seed, NoiseQuality.Standard, Permutation, false);
			double dy = NoiseMath.Fractal(x + 0.67, y + 0.23, z + 0.41, Frequency, 2, 0.5, Roughness, Seed + 1, NoiseQuality.Standard, Permutation, false);
			double dz = NoiseMath.Fractal(x + 0.29, y + 0.71, z + 0.13, Frequency, 2, 0.5, Roughness, Seed + 2, NoiseQuality.Standard, Permutation, false);
			return SourceModule.GetValue(x + dx * Power, y + dy * Power, z + dz * Power);
		}
	}
}
