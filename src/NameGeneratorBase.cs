using System;

/// <summary>
/// Builds a name from syllable lists; the same seed always gives the same name.
/// </summary>
public abstract class NameGeneratorBase
{
	protected abstract string[] Starts { get; }

	protected abstract string[] Ends { get; }

	protected abstract string Format { get; }

	public string GetName(int _seed)
	{
		Random random = new Random(_seed);
		string start = Starts[random.Next(Starts.Length)];
		string end = Ends[random.Next(Ends.Length)];
		return string.Format(Format, start + end);
	}
}
