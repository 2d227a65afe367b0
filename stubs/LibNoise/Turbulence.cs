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
			double dx = NoiseMath.Fractal(x + 0.19, y + 0.31, z + 0.53, Frequency, 2, 0.5, Roughness, Seed, NoiseQuality.Standard, null, false);
			double dy = NoiseMath.Fractal(x + 0.67, y + 0.23, z + 0.41, Frequency, 2, 0.5, Roughness, Seed + 1, NoiseQuality.Standard, null, false);
			double dz = NoiseMath.Fractal(x + 0.29, y + 0.71, z + 0.13, Frequency, 2, 0.5, Roughness, Seed + 2, NoiseQuality.Standard, null, false);
			return SourceModule.GetValue(x + dx * Power, y + dy * Power, z + dz * Power);
		}
	}
}
