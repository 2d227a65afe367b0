public interface ITimer
{
	/// <summary>
	/// Time since start in microseconds; MicroStopwatch computes it from ticks.
	/// </summary>
	long ElapsedMicroseconds { get; }
}
