using System;

/// <summary>
/// Press event args; they carry no fields.
/// </summary>
public class OnPressEventArgs : EventArgs
{
	public OnPressEventArgs(int _button)
	{
	}
}
