// A seeded random number source.
public class GameRandom
{
	private readonly System.Random random;

	public GameRandom(int _seed)
	{
		random = new System.Random(_seed);
	}

	public int RandomRange(int _min, int _maxExclusive)
	{
		return random.Next(_min, _maxExclusive);
	}
}
