using System;

public class OnPressEventArgs : EventArgs
{
	public int Button;

	public OnPressEventArgs(int _button)
	{
		this.Button = _button;
	}
}
