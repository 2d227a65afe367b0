using System;

/// <summary>
/// Delta carries the scroll amount of the event.
/// </summary>
public class OnScrollEventArgs : EventArgs
{
	public float Delta;

	public OnScrollEventArgs(float _delta)
	{
		this.Delta = _delta;
	}
}
