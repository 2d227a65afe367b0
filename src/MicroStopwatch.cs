using System.Diagnostics;

public class MicroStopwatch : Stopwatch, ITimer
{
	public MicroStopwatch() : this(true)
	{
	}

	public MicroStopwatch(bool ensureHighResolution)
	{
		Start();
	}

	public long ElapsedMicroseconds
	{
		// Multiplies first for precision: 25,000 ticks at 10,000,000 per second give 2,500.
		get { return ElapsedTicks * 1000000L / Frequency; }
	}

	public void ResetAndRestart()
	{
		Reset();
		Start();
	}
}
