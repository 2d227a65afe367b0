using System.Threading;

// Counts a connection's packages and batches each way; written by its reader and writer threads.
public class NetConnectionStatistics
{
	private int packagesSent;
	private int packageBytesSent;
	private int batchesSent;
	private int bytesSent;
	private int packagesReceived;
	private int packageBytesReceived;
	private int batchesReceived;
	private int bytesReceived;

	public int PackagesSent { get { return packagesSent; } }
	public int PackageBytesSent { get { return packageBytesSent; } }
	public int BatchesSent { get { return batchesSent; } }
	public int BytesSent { get { return bytesSent; } }
	public int PackagesReceived { get { return packagesReceived; } }
	public int PackageBytesReceived { get { return packageBytesReceived; } }
	public int BatchesReceived { get { return batchesReceived; } }
	public int BytesReceived { get { return bytesReceived; } }

	/// <summary>
	/// Counts one package and its bytes; the package type is not kept.
	/// </summary>
	public void RegisterSentPackage(NetPackageType _packageType, int _length)
	{
		// Interlocked because reader and writer threads update these at once; a plain ++ could
		// lose counts.
		Interlocked.Increment(ref packagesSent);
		Interlocked.Add(ref packageBytesSent, _length);
	}

	/// <summary>
	/// Counts one batch and its total bytes, apart from the per-package counters.
	/// </summary>
	public void RegisterSentData(int _packageCount, int _length)
	{
		Interlocked.Increment(ref batchesSent);
		Interlocked.Add(ref bytesSent, _length);
	}

	public void RegisterReceivedPackage(NetPackageType _packageType, int _length)
	{
		Interlocked.Increment(ref packagesReceived);
		Interlocked.Add(ref packageBytesReceived, _length);
	}

	public void RegisterReceivedData(int _packageCount, int _length)
	{
		Interlocked.Increment(ref batchesReceived);
		Interlocked.Add(ref bytesReceived, _length);
	}
}
