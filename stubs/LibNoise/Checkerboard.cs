// Replacement for the noise library's Checkerboard generator: unit cubes alternating 1 and -1.
namespace LibNoise
{
	public class Checkerboard : IModule
	{
		public double GetValue(double x, double y, double z)
		{
			return ((NoiseMath.Floor(x) + NoiseMath.Floor(y) + NoiseMath.Floor(z)) & 1) == 0 ? 1 : -1;
		}
	}
}
