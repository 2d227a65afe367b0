// Replacement for the noise library's FastNoiseBasis: the base of the fast generators, whose
// lattice hash is a permutation table shuffled once per Seed.
namespace LibNoise
{
	public abstract class FastNoiseBasis
	{
		private int seed;

		protected int[] Permutation { get; private set; }

		protected FastNoiseBasis(int _seed)
		{
			Seed = _seed;
		}

		public int Seed
		{
			get { return seed; }
			set
			{
				seed = value;
				Permutation = NoiseMath.Permutation(value);
			}
		}
	}
}
