// Replacement for the noise library's NoiseQuality: how smoothly coherent noise is interpolated
// between lattice points (linear, cubic or quintic easing).
namespace LibNoise
{
	public enum NoiseQuality
	{
		Low,
		Standard,
		High
	}
}
