// Replacement for the noise library's Billow generator: folded (billowy) gradient noise summed over octaves.
namespace LibNoise
{
	public class Billow : IModule
	{
		public double Frequency = 1;
		public double Lacunarity = 2;
		public double Persistence = 0.5;
		public int OctaveCount = 6;
		public int Seed;
		public NoiseQuality NoiseQuality = NoiseQuality.Standard;

		public double GetValue(double x, double y, double z)
		{
			return NoiseMath.Fractal(x, y, z, Frequency, Lacunarity, Persistence, OctaveCount, Seed, NoiseQuality, null, true);
		}
	}
}
