// Replacement for the noise library's RidgedMultifractal generator: ridged gradient noise summed
// over octaves.
namespace LibNoise
{
	public class RidgedMultifractal : IModule
	{
		public double Frequency = 1;
		public double Lacunarity = 2;
		public int OctaveCount = 6;
		public int Seed;
		public NoiseQuality NoiseQuality = NoiseQuality.Standard;

		public double GetValue(double x, double y, double z)
		{
			return NoiseMath.Ridged(x, y, z, Frequency, Lacunarity, OctaveCount, Seed, NoiseQuality, null);
		}
	}
}
