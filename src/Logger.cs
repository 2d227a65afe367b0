using UnityEngine;

public class Logger
{
	public delegate void LogCallback(string _msg, string _trace, LogType _type);

	public static readonly Logger Main = new Logger();

	public event LogCallback LogCallbacks;

	public void SendToLogListeners(string _msg, string _trace, LogType _type)
	{
		// With no listener attached the message goes nowhere else.
		LogCallbacks?.Invoke(_msg, _trace, _type);
	}
}
