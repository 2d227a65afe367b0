using System;
using System.Collections.Generic;

// A node of a window group's controller tree: holds its view and children and passes the
// lifecycle calls on to them.
public class XUiController
{
	public XUi xui;

	public XUiWindowGroup windowGroup;

	public XUiController Parent;

	public List<XUiController> children = new List<XUiController>();

	public XUiView ViewComponent;

	public bool IsDirty;

	public event XUiEvent_OnPressEventHandler OnPress;

	public event XUiEvent_OnHoverEventHandler OnHover;

	public event XUiEvent_OnScrollEventHandler OnScroll;

	public virtual void Init()
	{
		for (int i = 0; i < this.children.Count; i++)
		{
			this.children[i].Init();
		}
	}

	public virtual void OnOpen()
	{
		for (int i = 0; i < this.children.Count; i++)
		{
			this.children[i].OnOpen();
		}
	}

	public virtual void OnClose()
	{
		for (int i = 0; i < this.children.Count; i++)
		{
			this.children[i].OnClose();
		}
	}

	public virtual void Update(float _dt)
	{
		for (int i = 0; i < this.children.Count; i++)
		{
			this.children[i].Update(_dt);
		}
	}

	public virtual void Cleanup()
	{
		for (int i = 0; i < this.children.Count; i++)
		{
			this.children[i].Cleanup();
		}
	}

	public virtual bool OpenBackpackOnOpen()
	{
		return false;
	}

	// The view's id; the controller of a view without an id has none.
	public string ViewId
	{
		get
		{
			return this.ViewComponent != null ? this.ViewComponent.id : null;
		}
	}

	public XUiController GetChildById(string _id)
	{
		for (int i = 0; i < this.children.Count; i++)
		{
			if (this.children[i].ViewId == _id)
			{
				return this.children[i];
			}
			XUiController found = this.children[i].GetChildById(_id);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public T GetChildByType<T>() where T : XUiController
	{
		for (int i = 0; i < this.children.Count; i++)
		{
			T child = this.children[i] as T;
			if (child != null)
			{
				return child;
			}
			child = this.children[i].GetChildByType<T>();
			if (child != null)
			{
				return child;
			}
		}
		return null;
	}

	public XUiController[] GetChildrenByType<T>(List<XUiController> _list = null) where T : XUiController
	{
		if (_list == null)
		{
			_list = new List<XUiController>();
		}
		for (int i = 0; i < this.children.Count; i++)
		{
			if (this.children[i] is T)
			{
				_list.Add(this.children[i]);
			}
			this.children[i].GetChildrenByType<T>(_list);
		}
		return _list.ToArray();
	}

	// A press on the view (the mouse button, or -1 from a gamepad or from code).
	public void Pressed(int _mouseButton)
	{
		if (this.OnPress != null)
		{
			this.OnPress(this, new OnPressEventArgs(_mouseButton));
		}
	}

	public void Hovered(bool _isOver)
	{
		if (this.OnHover != null)
		{
			this.OnHover(this, new OnHoverEventArgs(_isOver));
		}
	}

	public void Scrolled(float _delta)
	{
		this.OnScrolled(new OnScrollEventArgs(_delta));
	}

	protected virtual void OnScrolled(OnScrollEventArgs _e)
	{
		if (this.OnScroll != null)
		{
			this.OnScroll(this, _e);
		}
	}

	// The mouse dragged over the view by _delta pixels.
	public void Dragged(UnityEngine.Vector2 _delta)
	{
		this.OnDragged(new OnDragEventArgs(_delta));
	}

	protected virtual void OnDragged(OnDragEventArgs _e)
	{
	}

	// Whether the controller asks to be updated even while its window group is closed.
	public virtual bool AlwaysUpdate()
	{
		return false;
	}
}
