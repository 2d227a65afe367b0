public class RandomCountyNameGenerator : NameGeneratorBase
{
	/// <summary>
	/// Name parts, handed to NameGeneratorBase through Starts and Ends.
	/// </summary>
	private static readonly string[] starts = { "Ar", "Bel", "Cal", "Dor", "El", "Fen", "Gar", "Hal", "Kel", "Lor", "Mar", "Nor", "Or", "Pel", "Quen", "Ros", "Sal", "Tor", "Val", "Wen", "Yar", "Zel" };

	private static readonly string[] ends = { "aban", "ador", "agane", "ania", "ara", "eron", "eth", "ford", "ica", "ida", "ington", "ira", "ola", "ona", "oria", "ova", "uma", "ville" };

	protected override string[] Starts => starts;

	protected override string[] Ends => ends;

	/// <summary>
	/// Unlike the town format, this one adds " County".
	/// </summary>
	protected override string Format => "{0} County";
}
