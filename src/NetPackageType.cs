/// <summary>
/// One byte on the wire, so at most 256 types.
/// </summary>
public enum NetPackageType : byte
{
	EAC
}
