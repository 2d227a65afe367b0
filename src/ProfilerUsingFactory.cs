/*
 * Profile starts a ProfilerTFP timer and returns a handle whose Dispose stops it, so a using block
 * times its body when PROFILE is defined.
 */
using UnityEngine.Profiling;


public static class ProfilerUsingFactory
{
	public class ProfilerUsing : System.IDisposable, ITimer
	{
		readonly string name;


		public long ElapsedMicroseconds { get { return ProfilerTFP.GetElapsed(name); } }


		public ProfilerUsing(string _name)
		{
			name = _name;
		}

		public void Dispose()
		{
			ProfilerTFP.StopTimer(name);
		}
	}

	public static ProfilerUsing Profile(string _name)
	{
		ProfilerTFP.StartTimer(_name);
		return new ProfilerUsing(_name);
	}
}
