public static class Constants
{
	/// <summary>
	/// The game version: 1.0.0.
	/// </summary>
	public static readonly VersionInformation cVersionInformation = new VersionInformation(1, 0, 0);
}
