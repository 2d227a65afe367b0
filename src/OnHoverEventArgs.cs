using System;

/// <summary>
/// Carries whether the pointer is over the target.
/// </summary>
public class OnHoverEventArgs : EventArgs
{
	public bool IsOver;

	public OnHoverEventArgs(bool _isOver)
	{
		this.IsOver = _isOver;
	}
}
