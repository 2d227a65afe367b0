public class VersionInformation
{
	public readonly int Major;

	public readonly int Minor;

	public readonly int Build;

	public VersionInformation(int _major, int _minor, int _build)
	{
		Major = _major;
		Minor = _minor;
		Build = _build;
	}

	public string SerializableString => Major + "." + Minor + "." + Build;
}
