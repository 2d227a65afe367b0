// Replacement for the noise library's FastRidgedMultifractal generator: ridged noise on the fast
// lattice.
namespace LibNoise
{
	public class FastRidgedMultifractal : FastNoiseBasis, IModule
	{
		public double Frequency = 1;
		public double Lacunarity = 2;
		public int OctaveCount = 6;
		public NoiseQuality NoiseQuality = NoiseQuality.Standard;

		public FastRidgedMultifractal() : base(0)
		{
		}

		public double GetValue(double x, double y, double z)
		{
			return NoiseMath.Ridged(x, y, z, Frequency, Lacunarity, OctaveCount, Seed, NoiseQuality, Permutation);
		}
	}
}
