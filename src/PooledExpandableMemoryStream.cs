/*
 * MemoryStream whose disposal returns it to MemoryPools.poolMemoryStream; Close and Dispose(bool)
 * do nothing, so pooled instances stay usable.
 */
using System.IO;


public class PooledExpandableMemoryStream : MemoryStream, IMemoryPoolableObject
{
	public override void Close()
	{
	}

	public void Reset()
	{
		SetLength(0);
	}

	public void Cleanup()
	{
		Reset();
	}

	protected override void Dispose(bool _disposing)
	{
	}

	void System.IDisposable.Dispose()
	{
		MemoryPools.poolMemoryStream.FreeSync(this);
	}
}
