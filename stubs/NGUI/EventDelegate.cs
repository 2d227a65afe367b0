// Stand-in for the UI toolkit's (NGUI) EventDelegate: a callback in a widget's event list.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback callback;

	public EventDelegate(Callback _callback)
	{
		callback = _callback;
	}

	// A callback already in the list is not added again.
	public static void Add(List<EventDelegate> _list, Callback _callback)
	{
		if (_list.Exists(d => d.callback == _callback))
		{
			return;
		}
		_list.Add(new EventDelegate(_callback));
	}

	public static bool Remove(List<EventDelegate> _list, Callback _callback)
	{
		return _list.RemoveAll(d => d.callback == _callback) > 0;
	}

	public static void Execute(List<EventDelegate> _list)
	{
		foreach (EventDelegate d in _list.ToArray())
		{
			d.callback();
		}
	}
}
