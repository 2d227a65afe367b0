// Replacement for the noise library's FastNoise generator: gradient noise on the fast lattice.
namespace LibNoise
{
	public class FastNoise : FastNoiseBasis, IModule
	{
		public double Frequency = 1;
		public double Lacunarity = 2;
		public double Persistence = 0.5;
		public int OctaveCount = 6;
		public NoiseQuality NoiseQuality = NoiseQuality.Standard;

		public FastNoise() : this(0)
		{
		}

		public FastNoise(int _seed) : base(_seed)
		{
		}

		public double GetValue(double x, double y, double z)
		{
			return NoiseMath.Fractal(x, y, z, Frequency, Lacunarity, Persistence, OctaveCount, Seed, NoiseQuality, Permutation, false);
		}
	}
}
