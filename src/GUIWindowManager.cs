using System.Collections.Generic;
using UnityEngine;

// Opens and closes the player UI's windows by name.
public class GUIWindowManager : MonoBehaviour
{
	public void Add(string _name, GUIWindow _window)
	{
		// A second window under the same name replaces the first in the lookup.
		this.windows[_name] = _window;
	}

	public GUIWindow GetWindow(string _name)
	{
		GUIWindow window;
		this.windows.TryGetValue(_name, out window);
		return window;
	}

	// A modal window closes the other open windows first, unless told not to.
	public void Open(string _name, bool _bModal, bool _bIsNotEscClosable = false, bool _bCloseAllOpenWindows = true)
	{
		GUIWindow window = this.GetWindow(_name);
		if (window == null)
		{
			Log.Error("Window '" + _name + "' not found");
			return;
		}
		// Reopening a showing window does nothing, so it is never listed twice or opened again.
		if (window.isShowing)
		{
			return;
		}
		if (_bModal && _bCloseAllOpenWindows)
		{
			// Runs before this window is marked showing, so it is not among those closed.
			this.CloseAllOpenWindows(null, false);
		}
		window.isShowing = true;
		this.openWindows.Add(window);
		window.OnOpen();
	}

	public void Close(string _name)
	{
		GUIWindow window = this.GetWindow(_name);
		if (window == null || !window.isShowing)
		{
			return;
		}
		window.isShowing = false;
		this.openWindows.Remove(window);
		window.OnClose();
	}

	public bool IsWindowOpen(string _name)
	{
		GUIWindow window = this.GetWindow(_name);
		return window != null && window.isShowing;
	}

	public void CloseAllOpenWindows(GUIWindow _exceptThis = null, bool _fromEsc = false)
	{
		// Iterates a copy because Close removes each window from openWindows.
		foreach (GUIWindow window in this.openWindows.ToArray())
		{
			if (window != _exceptThis)
			{
				this.Close(window.Id);
			}
		}
	}

	public bool IsHUDEnabled()
	{
		return this.bHUDEnabled;
	}

	// Key shortcuts are off while a text input of an open window has the focus.
	public bool IsKeyShortcutsAllowed()
	{
		foreach (GUIWindow window in this.openWindows)
		{
			XUiWindowGroup group = window as XUiWindowGroup;
			if (group == null)
			{
				continue;
			}
			foreach (XUiController input in group.Controller.GetChildrenByType<XUiC_TextInput>(null))
			{
				if (((XUiC_TextInput)input).IsSelected)
				{
					return false;
				}
			}
		}
		return true;
	}

	public bool bHUDEnabled = true;

	private Dictionary<string, GUIWindow> windows = new Dictionary<string, GUIWindow>();

	private List<GUIWindow> openWindows = new List<GUIWindow>();
}
