using System;
using UnityEngine;

/// <summary>
/// Carries the mouse movement of a drag.
/// </summary>
public class OnDragEventArgs : EventArgs
{
	public Vector2 MousePositionDelta;

	public OnDragEventArgs(Vector2 _mousePositionDelta)
	{
		this.MousePositionDelta = _mousePositionDelta;
	}
}
