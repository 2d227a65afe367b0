public static class MemoryPools
{
	/// <summary>
	/// Holds at most 250 streams; extra freed ones get Cleanup.
	/// </summary>
	public static readonly MemoryPooledObject<PooledExpandableMemoryStream> poolMemoryStream = new MemoryPooledObject<PooledExpandableMemoryStream>(250);

	public static readonly MemoryPooledArray<byte> poolByte = new MemoryPooledArray<byte>();
}
