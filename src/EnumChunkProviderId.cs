public enum EnumChunkProviderId
{
	Disc,
	ChunkDataDriven
}
