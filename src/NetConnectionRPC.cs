/*
 * Carries batches of network packages over one channel, either for a server-side client (when a
 * ClientInfo is given) or for the client side. Callers queue packages; a writer thread serializes
 * each batch into one frame (int32 payload length, compressed flag byte, uint16 package count,
 * payload), deflates payloads over 500 bytes, and queues the frame as a pooled byte buffer. A
 * coroutine then hands these buffers to the transport, cutting large ones into chunks of at most
 * 1340 bytes. Incoming bytes are appended by AppendToReaderStream; a reader thread reassembles
 * frames, decompresses them and parses packages into a list that GetPackages drains. Disconnect
 * sets the shared flag and both wake events so the two threads and the coroutine exit their loops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Noemax.GZip;
using UnityEngine;
using UnityEngine.Networking;

public class NetConnectionRPC: INetConnection
{
	private const int PROCESSING_BUFFER_SIZE = 2097152;
	private const int COMPRESSED_BUFFER_SIZE = 2097152;
	/// <summary>
	/// Volatile because the reader thread, the writer thread and the send coroutine all poll it;
	/// once true, all three loops stop.
	/// </summary>
	public volatile bool bDisconnected;

	private ThreadManager.ThreadInfo writerThreadInfo;

	private readonly MemoryStream sendStreamUncompressed;
	private readonly MemoryStream sendStreamCompressed;
	private readonly PooledBinaryWriter  sendStreamWriter;
	private readonly DeflateOutputStream sendZipStream;
	private static string strZipEntryName = "zip";
	/// <summary>
	/// Holds one framed batch (header plus payload) between the end of a writer pass and
	/// onWriterStreamFinished, which empties it again.
	/// </summary>
	private MemoryStream writerStream;

	private ThreadManager.ThreadInfo readerThreadInfo;
	private readonly MemoryStream receiveStreamCompressed;
	private readonly MemoryStream receiveStreamUncompressed;
	private readonly DeflateInputStream receiveZipStream;
	/// <summary>
	/// Raw incoming bytes; Length is how much has arrived and Position is how far the reader thread
	/// has consumed it. Both sides lock on this stream.
	/// </summary>
	protected MemoryStream readerStream;
	private readonly NetConnectionStatistics stats = new NetConnectionStatistics();
	/// <summary>
	/// Sum of GetLength of packages queued since the writer last took the list; reset to 0 at that
	/// swap.
	/// </summary>
	protected int estimatedSendStreamSize;
	protected int channel;
	protected ClientInfo cInfo;
	private INetworkClient netClient;
	protected bool isServer;

	public NetConnectionRPC(int _channel, ClientInfo _clientInfo, INetworkClient _netClient, string _uniqueId)
	{
		channel = _channel;
		cInfo = _clientInfo;
		netClient = _netClient;
		// Server side exactly when client info is given; this also selects cInfo.network or
		// netClient as the send target in callRPC.
		isServer = _clientInfo != null;

		// A MemoryStream over a supplied array cannot grow, so each of these buffers has a hard
		// capacity. SetLength(0) makes it start empty, since such a stream otherwise starts at the
		// full array length.
		readerStream = new MemoryStream(new byte[PROCESSING_BUFFER_SIZE]);
		readerStream.SetLength(0);

		var buffer = new byte[COMPRESSED_BUFFER_SIZE];
		// Created publicly visible so the reader thread can copy frame bytes straight into
		// GetBuffer().
		receiveStreamCompressed = new MemoryStream(buffer, 0, buffer.Length, true, true);

		receiveStreamCompressed.SetLength(0);
		receiveStreamUncompressed = new MemoryStream(new byte[PROCESSING_BUFFER_SIZE]);
		receiveZipStream = new DeflateInputStream(receiveStreamCompressed, true);

		writerStream = new MemoryStream(new byte[PROCESSING_BUFFER_SIZE]);
		writerStream.SetLength(0);

		sendStreamUncompressed = new MemoryStream(new byte[PROCESSING_BUFFER_SIZE]);
		sendStreamCompressed = new MemoryStream(new byte[COMPRESSED_BUFFER_SIZE]);
		sendStreamWriter = new PooledBinaryWriter();
		sendStreamWriter.SetBaseStream(sendStreamUncompressed);
		sendZipStream = new DeflateOutputStream(sendStreamCompressed, 3, true);

		// For example, a server connection with id "abc" on channel 1 names its threads
		// "NCR_Reader_abc_1" and "NCR_Writer_abc_1"; a client on channel 1 uses "NCR_Reader_1".
		var idSuffix = isServer ? _uniqueId+"_"+_channel : _channel.ToString();
		readerThreadInfo = ThreadManager.StartThread("NCR_Reader_"+idSuffix, thread_CommReader, threadPriority: System.Threading.ThreadPriority.BelowNormal, exitCallback: null, CatchExceptions: true);
		writerThreadInfo = ThreadManager.StartThread("NCR_Writer_"+idSuffix, thread_CommWriter, threadPriority: System.Threading.ThreadPriority.BelowNormal, exitCallback: null, CatchExceptions: true);

		ThreadManager.StartCoroutine(SendAvailableData());
	}

	public void Disconnect()
	{
		// Setting both events wakes threads blocked in WaitOne so they see the flag and leave
		// their loops.
		bDisconnected = true;
		readerTriggerEvent.Set();
		writerTriggerEvent.Set();
	}

	public bool IsDisconnected()
	{
		return bDisconnected;
	}


	// ---------------------- Receiving ------------------------ //

	protected object receivedPackagesSyncObj = new object();
	protected List<NetPackage> receivedPackages = new List<NetPackage>();

	/// <summary>
	/// Clears the destination, then moves all parsed packages into it in arrival order; with
	/// nothing received it is left empty.
	/// </summary>
	public void GetPackages(List<NetPackage> _dstBuf)
	{
		_dstBuf.Clear();
		if (receivedPackages.Count == 0)
			return;

		lock (receivedPackagesSyncObj)
		{
			_dstBuf.AddRange(receivedPackages);
			receivedPackages.Clear();
		}
	}

	private ManualResetEvent readerTriggerEvent = new ManualResetEvent(false);
	private byte[] readerBuffer = new byte[4096];

	// only used in Reader thread
	private PooledBinaryReader receiveStreamReader = new PooledBinaryReader();

	private bool bStreamHeaderRead;
	private int streamSize;
	private bool bCompressed;
	private int numberOfPackages;
	private int streamBytesRead;

	/// <summary>
	/// Appends at the end while keeping the read position, so the reader resumes exactly where it
	/// stopped. After the copy the array goes back to MemoryPools.poolByte, so callers must not use
	/// it afterwards.
	/// </summary>
	public void AppendToReaderStream(byte[] _data, int _size)
	{
		if (bDisconnected)
			return;

		using(ProfilerUsingFactory.Profile("AppendReaderStream"))
		{
			lock (readerStream)
			{
				// When everything has been consumed the stream is truncated first, so writing
				// restarts at offset 0 and the fixed buffer does not fill up.
				if (readerStream.Length == readerStream.Position)
				{
					readerStream.SetLength(0);
				}
				long saveOffset = readerStream.Position;

				using(ProfilerUsingFactory.Profile("ReaderStream"))
				{
					readerStream.Seek(0, SeekOrigin.End);
					readerStream.Write(_data, 0, _size);
					readerStream.Seek(saveOffset, SeekOrigin.Begin);
				}
				readerTriggerEvent.Set();
			}
		}
		
		MemoryPools.poolByte.Free(_data);
	}

	/// <summary>
	/// Header state, streamSize, streamBytesRead and numberOfPackages persist across wake-ups, so a
	/// frame split over several appends is assembled step by step.
	/// </summary>
	protected void thread_CommReader(ThreadManager.ThreadInfo _threadInfo)
	{
		try {
			while (!bDisconnected)
			{
				// wait for signal if no data can be processed
				readerTriggerEvent.WaitOne();
				if (bDisconnected)
					break;

				lock (readerStream) {
					// Nothing unread: reset and block until AppendToReaderStream sets the event
					// again.
					if (readerStream.Length == 0 || readerStream.Position == readerStream.Length) {
						readerTriggerEvent.Reset();
						continue;
					}

					if (!bStreamHeaderRead)
					{
						streamSize = NetworkUtils.ReadInt32(readerStream);
						receiveStreamCompressed.SetLength(streamSize);
						bCompressed = NetworkUtils.ReadByte(readerStream) == 1;
						numberOfPackages = NetworkUtils.ReadUInt16(readerStream);
						// A header announcing zero packages is consumed without setting
						// bStreamHeaderRead, so the next pass reads another header.
						if (numberOfPackages == 0)
							continue;

						bStreamHeaderRead = true;
					}

					while (streamBytesRead < streamSize && readerStream.Position < readerStream.Length)
					{
						// Copies payload straight into the compressed stream's buffer. Example:
						// streamSize 3000 and 1000 payload bytes available gives streamBytesRead
						// 1000 and a wait; a later append of 2000 completes the frame.
						streamBytesRead += readerStream.Read(receiveStreamCompressed.GetBuffer(), streamBytesRead, streamSize - streamBytesRead);
					}

					if (streamBytesRead < streamSize)
						continue;
		
					bStreamHeaderRead = false;
					streamBytesRead = 0;

					onReaderStreamFinished();
				}
				
				// Runs outside the readerStream lock, so new bytes can be appended while this
				// frame is decompressed and parsed; only this thread touches the receive streams.
				stats.RegisterReceivedData(numberOfPackages, streamSize);

				receiveStreamCompressed.Position = 0;
				if (bCompressed)
				{
					receiveStreamUncompressed.SetLength(0);
					receiveZipStream.Restart();
					// without special buffer this would be wrapped inside buffered stream of 4096 bytes
					Utils.StreamCopy(receiveZipStream, receiveStreamUncompressed, readerBuffer);
					receiveStreamReader.SetBaseStream(receiveStreamUncompressed);

					receiveStreamUncompressed.Position = 0;
				}
				else
					receiveStreamReader.SetBaseStream(receiveStreamCompressed);

				// Parses exactly the announced number of packages; each readCount comes from the
				// position difference and feeds the statistics.
				while (numberOfPackages-- > 0)
				{
					var saveOffset = receiveStreamReader.BaseStream.Position;
					var package = NetPackageManager.Parse(receiveStreamReader, cInfo);
					int readCount = (int)(receiveStreamReader.BaseStream.Position - saveOffset);

					// because CmdClientInfo can be kicked we need to make sure its still valid before processing futher packages
					if (onPackageReceived(package.GetPackageId(), package))
						lock (receivedPackagesSyncObj)
							receivedPackages.Add(package);

					var packageId = package.GetPackageId();
					stats.RegisterReceivedPackage(packageId, readCount);
				}
			}
		}
		catch (Exception e)
		{
			if (cInfo != null)
				Log.Error(string.Format("Task_CommReaderRPC (cl={0}, ch={1}):", cInfo.playerId, channel));
			else
				Log.Error(string.Format("Task_CommReaderRPC (ch={0}):", channel));
			Log.Exception(e);

			Disconnect();
		}

		readerStream.Close();
	}

	// ---------------------- Sending ------------------------ //

	private const int cMaxSendSize = 1340;
	private const float networkErrorCooldown = 0.5f;

	private object writerListLockObj = new object();
	private List<NetPackage> writerListFilling = new List<NetPackage>();
	private List<NetPackage> writerListProcessing = new List<NetPackage>();
	private byte[] writerBuffer = new byte[4096];
	private ManualResetEvent writerTriggerEvent = new ManualResetEvent(false);

	//messages to be sent in pre-allocated chunks  
	protected LinkedList<ArrayListMP<byte>> bufsToSend = new LinkedList<ArrayListMP<byte>>();
	private byte[] maxSendBuf = new byte[cMaxSendSize];

	/// <summary>
	/// Packages are only buffered here; nothing is sent until FlushSendQueue wakes the writer.
	/// </summary>
	public void AddToSendQueue(NetPackage _package)
	{
		_package.RegisterSendQueue();
		lock (writerListLockObj) {
			writerListFilling.Add(_package);
			estimatedSendStreamSize += _package.GetLength();
		}
	}

	public void AddToSendQueue(List<NetPackage> _packages)
	{
		for (int i = 0; i < _packages.Count; i++)
			_packages[i].RegisterSendQueue();
		lock (writerListLockObj) {
			writerListFilling.AddRange(_packages);
			for (int i = 0; i < _packages.Count; i++)
				estimatedSendStreamSize += _packages[i].GetLength();
		}
	}

	/// <summary>
	/// Only signals the writer, which then takes everything queued at that moment.
	/// </summary>
	public void FlushSendQueue()
	{
		lock (writerListLockObj) {
			writerTriggerEvent.Set();
		}
	}

	public int GetEstimatedSendStreamSize()
	{
		return estimatedSendStreamSize;
	}

	protected void thread_CommWriter(ThreadManager.ThreadInfo _threadInfo) {
		writerListProcessing.Clear();
		try
		{
			while (!bDisconnected)
			{
				writerTriggerEvent.WaitOne();
				if (bDisconnected)
					break;

				int count;
				lock (writerListLockObj) {
					count = writerListFilling.Count;
				}
				// Empty queue: reset so the thread blocks until the next flush.
				if (count == 0) {
					writerTriggerEvent.Reset();
					continue;
				}

				// Double buffering: callers keep filling the other list while this thread
				// serializes without holding the lock.
				lock (writerListLockObj) {
					//swap lists
					List<NetPackage> tmp = writerListProcessing;
					writerListProcessing = writerListFilling;
					writerListFilling = tmp;

					writerListFilling.Clear();
					estimatedSendStreamSize = 0;
				}

				if (writerListProcessing.Count == 0)
					continue;
	
				//write into uncompressed stream buffer
				sendStreamUncompressed.Position = 0;
				sendStreamUncompressed.SetLength(0);
				
				var bw = sendStreamWriter;
				int packageCount = 0;
				for (int i = 0; i < writerListProcessing.Count; i++)
				{
					long oldPos = bw.BaseStream.Position;
					var package = writerListProcessing[i];
					try
					{
						package.write(bw);
						int writtenDataSize = (int)(bw.BaseStream.Position - oldPos);
						packageCount++;
						var packageId = package.GetPackageId();
						stats.RegisterSentPackage(packageId, writtenDataSize);
						package.SendQueueHandled();
					}
					catch (System.NotSupportedException)
					{
						// A MemoryStream over a fixed array raises NotSupportedException when a
						// write exceeds its capacity. If earlier packages fit, packages i onward
						// go back to the front of the filling list in their original order, the
						// partial bytes are cut off at oldPos, and clearing the list ends the loop
						// so the packages written so far still go out.
						if (packageCount > 0)
						{
							// if we hit a "not supported" after some packages already got written to the stream fix up the Length to avoid #14696 errors!
							Log.Warning(String.Concat("Failed writing ",i+1,". package to Stream ", cInfo != null ? string.Format("(cl={0}, ch={1})", cInfo.playerId, channel) : string.Format("(ch={0})", channel),": ", package.GetPackageId().ToStringCached(), " - stream size before: ", oldPos, ", requeuing. Packages in stream:"));
							var packageIdsCnt = new int[128];
							for (int j = 0; j < i; j++)
								packageIdsCnt[(int)writerListProcessing[j].GetPackageId()]++;
							for (int j = 0; j < packageIdsCnt.Length; j++)
								if (packageIdsCnt[j] > 0)
									Log.Warning(string.Concat("   ",((NetPackageType)j).ToStringCached(),": ", packageIdsCnt[j]));

							// The event was not reset, so the next loop pass picks the requeued
							// packages up without another flush.
							lock (writerListLockObj) {
								for (int j = writerListProcessing.Count - 1; j >= i; j--)
									writerListFilling.Insert(0, writerListProcessing[j]);
							}
							sendStreamUncompressed.SetLength(oldPos);
							writerListProcessing.Clear();
							// keep already packaged buffer to send
						}
						else
						{
							//stream didnt contain anything of this package, pass along so thread exception handler knows about package causing failure
							package.SendQueueHandled();
							throw;
						}
					}
					catch (Exception)
					{
						//all other exceptions are definitively fatal, pass along
						package.SendQueueHandled();
						throw;
					}
				}
				writerListProcessing.Clear();
				
				sendStreamUncompressed.Position = 0;
				// Example: a 400-byte batch is sent raw with flag 0; an 800-byte batch is deflated
				// and sent with flag 1.
				bool bShouldCompress = sendStreamUncompressed.Length > 500;
				Stream stream = sendStreamUncompressed;

				if (bShouldCompress) {
					//compress data
					sendStreamCompressed.SetLength(0);
					Utils.StreamCopy(sendStreamUncompressed, sendZipStream, writerBuffer);
					sendZipStream.Restart();
					sendStreamCompressed.Position = 0;
					stream = sendStreamCompressed;
				}

				stats.RegisterSentData(packageCount, (int)stream.Length);

				// Same layout thread_CommReader reads back: payload length, compressed flag,
				// package count.
				NetworkUtils.Write(writerStream, (int)stream.Length);
				NetworkUtils.Write(writerStream, bShouldCompress ? (byte)1 : (byte)0);
				NetworkUtils.Write(writerStream, (ushort)packageCount);
				if (stream.Length > writerStream.Capacity)
				{
					Log.Error("Source stream size ("+stream.Length+") > writer stream capacity ("+writerStream.Capacity+"), packages: "+packageCount+", compressed: "+bShouldCompress);
				}
				Utils.StreamCopy(stream, writerStream, writerBuffer);

				onWriterStreamFinished();
			}
		}
		catch (Exception e)
		{
			if (cInfo != null)
				Log.Error(string.Format("Task_CommWriterRPC (cl={0}, ch={1}):", cInfo.playerId, channel));
			else
				Log.Error(string.Format("Task_CommWriterRPC (ch={0}):", channel));
			Log.Exception(e);

			Disconnect();
		}
	}

	/// <summary>
	/// Copies the frame into a pooled buffer and appends it to bufsToSend under the same lock
	/// callRPC uses, then empties writerStream for the next batch.
	/// </summary>
	protected void onWriterStreamFinished()
	{
		// move data to bufsToSend
		lock (bufsToSend) {
			var buf = new ArrayListMP<byte>(MemoryPools.poolByte, (int)writerStream.Length);
			writerStream.Position = 0;
			writerStream.Read(buf.Items, 0, (int)writerStream.Length);
			buf.Count = (int)writerStream.Length;
			bufsToSend.AddLast(buf);

			writerStream.SetLength(0);
		}
	}

	/// <summary>
	/// Resets only when everything is consumed, so bytes of a following frame that already arrived
	/// are kept.
	/// </summary>
	protected void onReaderStreamFinished() {
		if (readerStream.Position == readerStream.Length) {
			readerStream.SetLength(0);
		}
	}

	/// <summary>
	/// Always true here, so every parsed package is handed to GetPackages.
	/// </summary>
	protected bool onPackageReceived(NetPackageType _packageId, NetPackage _package)
	{
		return true;
	}

	/// <summary>
	/// Runs once per frame. After a NoResources result it skips sending until networkErrorCooldown
	/// (0.5 s of Time.time) has passed; any exception disconnects.
	/// </summary>
	public IEnumerator SendAvailableData() {
		float failureTime = 0f;

		while (!bDisconnected) {
			if (!bDisconnected && (Time.time - failureTime) > networkErrorCooldown && bufsToSend.Count > 0)
			{
				try {
					if (!callRPC()) {
						if (isServer)
							Log.Warning("NET No resources to send data to client ({0}) on channel {2}, backing off for {1} s", cInfo.ToString(), networkErrorCooldown.ToCultureInvariantString(), channel);
						else
							Log.Warning("NET No resources to send data to server on channel {1}, backing off for {0} s", networkErrorCooldown.ToCultureInvariantString(), channel);

						failureTime = Time.time;
					}
				} catch (Exception e) {
					Log.Exception(e);
					Disconnect();
				}
			}

			yield return null;
		}
	}

	/// <summary>
	/// Drains buffers front to back. Buffers under 1340 bytes go out whole; larger ones go in
	/// chunks of at most 1340, for example 3000 bytes as 1340, 1340 and 320. Returns false on
	/// NoResources after requeuing the unsent part first, keeping order. While disconnected nothing
	/// is sent and callResult keeps its earlier value, so remaining buffers are dropped.
	/// </summary>
	protected bool callRPC() {
		NetworkError callResult = NetworkError.Ok;
		while (bufsToSend.Count > 0) {
			ArrayListMP<byte> buf;
			lock (bufsToSend) {
				if (bufsToSend.Count == 0)
					break;
				buf = bufsToSend.First.Value;
				bufsToSend.RemoveFirst();
			}

			if (buf.Count < cMaxSendSize) {
				// easy case, fits into maxsendsize
				if (!bDisconnected)
				{
					if (isServer)
						callResult = cInfo.network.SendData(cInfo, channel, buf);
					else
						callResult = netClient.SendData(channel, buf);
				}

				if (callResult == NetworkError.NoResources) {
					// retry later (no disconnect)
					lock (bufsToSend) {
						bufsToSend.AddFirst(buf);
						return false;
					}
				}
				continue;
			}
			// else handle chunks
			int actualPos = 0;
			while (actualPos < buf.Count) {
				int chunkSize = Utils.FastMin(cMaxSendSize, buf.Count - actualPos);
				var chunk = new ArrayListMP<byte>(MemoryPools.poolByte, chunkSize);
				Array.Copy(buf.Items, actualPos, chunk.Items, 0, chunkSize);
				chunk.Count = chunkSize;

				if (!bDisconnected)
				{
					if (isServer)
						callResult = cInfo.network.SendData(cInfo, channel, chunk);
					else
						callResult = netClient.SendData(channel, chunk);
				}

				if (callResult == NetworkError.NoResources) {
					// retry later (no disconnect), copy rest of buf to new buf and store it into bufsToSend
					var restBuf = new ArrayListMP<byte>(MemoryPools.poolByte, (buf.Count - actualPos));
					Array.Copy(buf.Items, actualPos, restBuf.Items, 0, buf.Count - actualPos);
					restBuf.Count = buf.Count - actualPos;

					lock (bufsToSend) {
						bufsToSend.AddFirst(restBuf);
						return false;
					}
				}
				actualPos += chunkSize;
			}
		}
		return true;
	}

	// ---------------------- Statistics ------------------------ //

	public NetConnectionStatistics GetStats()
	{
		// The same instance both threads update while registering data and packages.
		return stats;
	}
}
