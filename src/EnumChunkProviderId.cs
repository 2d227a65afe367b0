public enum EnumChunkProviderId
{
	/// <summary>
	/// Numbering starts at 1, so 0 is not a named provider.
	/// </summary>
	ChunkDataDriven = 1
}
