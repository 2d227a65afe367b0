/*
 * Collects named microsecond timings. StartTimer records a start time on a shared stopwatch,
 * StopTimer logs the span into that name's ProfilerEntry, and Reset folds the current interval
 * into running totals before clearing it. Both dictionaries are guarded by the lock on profiles,
 * so calls may come from any thread. StartTimer, StopTimer and Reset are removed at compile time
 * unless PROFILE is defined.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;


/// <summary>
/// https://docs.unity3d.com/Documentation/Manual/Profiler.html
/// </summary>
public class ProfilerTFP
{
	private static Dictionary<string, ProfilerEntry> profiles = new Dictionary<string, ProfilerEntry>();
	private static Dictionary<string, ProfilerEntry> profilesTotal = new Dictionary<string, ProfilerEntry>();
	/// <summary>
	/// Restarted by each Reset, so it measures the current interval; starts and stops are read from
	/// mswTotal, which nothing in this class restarts.
	/// </summary>
	private static MicroStopwatch mswReset = new MicroStopwatch();
	private static MicroStopwatch mswTotal = new MicroStopwatch();
	/// <summary>
	/// Captured at static initialisation and updated by Reset; ElapsedFramesSinceReset subtracts it
	/// from the current frame count.
	/// </summary>
	private static int frameNumberLastReset = Time.frameCount;


	public static long ElapsedMicrosecondsSinceReset { get { return mswReset.ElapsedMicroseconds; } }
	public static int ElapsedFramesSinceReset { get { return Time.frameCount - frameNumberLastReset; } }


	[Conditional("PROFILE")]
	public static void StartTimer(string _profileName)
	{
		lock (profiles)
		{
			// Calling StartTimer again on a running name just overwrites its start, so only the
			// latest start is measured.
			if (profiles.ContainsKey(_profileName))
			{
				profiles[_profileName].currentStartMicroSec = mswTotal.ElapsedMicroseconds;
			}
			else
			{
				ProfilerEntry profiler = new ProfilerEntry(_profileName);
				profiles[_profileName] = profiler;
				profiler.currentStartMicroSec = mswTotal.ElapsedMicroseconds;
			}
		}
	}

	[Conditional("PROFILE")]
	public static void StopTimer(string _profileName)
	{
		// The clock is read before taking the lock, so time spent waiting for the lock is not
		// counted in the span.
		long timeMicroseconds = mswTotal.ElapsedMicroseconds;
		ProfilerEntry profiler = null;
		lock (profiles)
		{
			profiles.TryGetValue(_profileName, out profiler);
			if (profiler != null)
				profiler.LogCall(timeMicroseconds);
		}
	}

	/// <summary>
	/// Permite obtener el tiempo que ha pasado entre el llamado a este método y StartTimer.
	/// NO VAN SEMPRE APAREADOS A STOPTIMER!!!!
	/// </summary>
	/// <param name="_profileName"></param>
	/// <returns></returns>
	public static long GetElapsed(string _profileName)
	{
		long timeMicroseconds = mswTotal.ElapsedMicroseconds;
		ProfilerEntry profiler = null;
		lock (profiles)
		{
			profiles.TryGetValue(_profileName, out profiler);
		}
		if (profiler != null)
		{
			return timeMicroseconds - profiler.currentStartMicroSec;
		}
		return -1L;
	}

	/// <summary>
	/// Si a esta función se le llama de forma periódica puede permitir obtener los tiempos desde un momento hasta otro en particular
	/// </summary>
	[Conditional("PROFILE")]
	public static void Reset()
	{
		lock (profiles)
		{
			foreach (var item in profiles)
			{
				ProfilerEntry p = item.Value;
				// Entries with no completed call in this interval are not added to the totals.
				if (p.InvocationCount > 0)
				{
					if (profilesTotal.ContainsKey(p.Name))
					{
						profilesTotal[p.Name].AddTimes(p);
					}
					else
					{
						// A copy is stored so that the later Reset of the interval entry does not
						// clear the total.
						profilesTotal.Add(p.Name, new ProfilerEntry(p));
					}
				}
			}

			// LogCall sets the start to -1, so this predicate picks entries with no timer in
			// flight; running ones are kept so a later StopTimer finds its start.
			profiles.RemoveAll(delegate (ProfilerEntry p)
			{
				return p.currentStartMicroSec < 0L;
			});
			foreach (var item in profiles)
			{
				item.Value.Reset();
			}

			mswReset.ResetAndRestart();
			frameNumberLastReset = Time.frameCount;
		}
	}

	public static List<ProfilerEntry> GetProfilesReset()
	{
		List<ProfilerEntry> list = new List<ProfilerEntry>();
		lock (profiles)
		{
			// The list holds the shared entry objects, not copies, so their values keep changing
			// under later calls.
			list.AddRange(profiles.Values);
		}
		return list;
	}

	public static List<ProfilerEntry> GetProfilesTotal()
	{
		List<ProfilerEntry> list = new List<ProfilerEntry>();
		lock (profiles)
		{
			// profilesTotal is read under the lock on profiles, the same one Reset holds while
			// writing it.
			list.AddRange(profilesTotal.Values);
		}
		return list;
	}



	public class ProfilerEntry
	{
		private string pName;
		private int pInvocationCount = 0;
		private long minMicroSec = long.MaxValue;
		private long maxMicroSec = 0L;
		private long totalMicroSec = 0L;
		private long lastMicroSec = 0L;
		private int[] histogram = new int[10];

		/// <summary>
		/// mswTotal reading taken at StartTimer, or -1 once the call has been logged.
		/// </summary>
		public long currentStartMicroSec;



		public string Name { get { return pName; } }
		public long MicroSec_Last { get { return lastMicroSec; } }
		public long MicroSec_Min { get { return minMicroSec; } }
		public long MicroSec_Max { get { return maxMicroSec; } }
		public long MicroSec_Total { get { return totalMicroSec; } }
		/// <summary>
		/// Integer division: 25 µs over 4 calls gives 6; -1 when nothing has been logged.
		/// </summary>
		public long MicroSec_Avg { get { if (InvocationCount <= 0) return -1; return MicroSec_Total / InvocationCount; } }

		public double Sec_Last { get { return lastMicroSec / 1e6; } }
		public double Sec_Min { get { return minMicroSec / 1e6; } }
		public double Sec_Max { get { return maxMicroSec / 1e6; } }
		public double Sec_Total { get { return totalMicroSec / 1e6; } }
		public double Sec_Avg { get { if (InvocationCount <= 0) return -1; return Sec_Total / InvocationCount; } }

		public int[] Histogram { get { return histogram; } }
		public int InvocationCount { get { return pInvocationCount; } }



		public ProfilerEntry(string _name)
		{
			pName = _name;
		}

		public ProfilerEntry(ProfilerEntry _other)
		{
			pName = _other.pName;
			pInvocationCount = _other.pInvocationCount;
			this.minMicroSec = _other.minMicroSec;
			this.maxMicroSec = _other.maxMicroSec;
			this.totalMicroSec = _other.totalMicroSec;
			for (int i = 0; i < histogram.Length; i++)
				histogram[i] = _other.histogram[i];
		}

		public void LogCall(long _end)
		{
			// A start of -1 means no StartTimer since the last stop, so the call is not counted
			// and only the marker is reset below.
			long diff = _end - currentStartMicroSec;
			if (currentStartMicroSec >= 0L)
			{
				pInvocationCount++;
				if (diff < minMicroSec)
					minMicroSec = diff;
				if (diff > maxMicroSec)
					maxMicroSec = diff;
				totalMicroSec += diff;
				lastMicroSec = diff;

				// Buckets have upper-exclusive bounds of 1, 10, 100, 1000, 10000, 20000, 50000,
				// 100000 and 1000000 µs; a 15000 µs call lands in bucket 5, and a second or more
				// in bucket 9.
				if (diff < 1L)
					histogram[0]++;
				else if (diff < 10L)
					histogram[1]++;
				else if (diff < 100)
					histogram[2]++;
				else if (diff < 1000L)
					histogram[3]++;
				else if (diff < 10000)
					histogram[4]++;
				else if (diff < 20000L)
					histogram[5]++;
				else if (diff < 50000L)
					histogram[6]++;
				else if (diff < 100000L)
					histogram[7]++;
				else if (diff < 1000000L)
					histogram[8]++;
				else
					histogram[9]++;
			}

			currentStartMicroSec = -1L;
		}

		public void AddTimes(ProfilerEntry _other)
		{
			pInvocationCount += _other.InvocationCount;
			if (_other.minMicroSec < this.minMicroSec)
				this.minMicroSec = _other.minMicroSec;
			if (_other.maxMicroSec > this.maxMicroSec)
				this.maxMicroSec = _other.maxMicroSec;
			this.totalMicroSec += _other.totalMicroSec;
			for (int i = 0; i < histogram.Length; i++)
				histogram[i] += _other.histogram[i];
		}

		public void Reset()
		{
			pInvocationCount = 0;
			minMicroSec = long.MaxValue;
			maxMicroSec = 0L;
			totalMicroSec = 0L;
			for (int i = 0; i < histogram.Length; i++)
				histogram[i] = 0;
		}
	}
}
