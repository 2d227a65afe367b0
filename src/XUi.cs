using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// The player's UI: builds every window group's controller tree from Data/Config/XUi/windows.xml,
// registers the groups with the window manager and updates the open ones each frame.
public class XUi : MonoBehaviour
{
	public LocalPlayerUI playerUI;

	public XUiC_GamepadCalloutWindow calloutWindow;

	public XUiC_ToolTip currentToolTip;

	public List<XUiWindowGroup> WindowGroups = new List<XUiWindowGroup>();

	// There is an inventory to show once the player's entity is there.
	public XUiM_PlayerInventory PlayerInventory
	{
		get
		{
			if (this.playerInventory == null && this.playerUI != null && this.playerUI.entityPlayer != null)
			{
				this.playerInventory = new XUiM_PlayerInventory();
			}
			return this.playerInventory;
		}
	}

	private void Start()
	{
		this.Init();
	}

	public void Init()
	{
		XmlFile xml = new XmlFile(Utils.GetGameDir("Data/Config/XUi"), "windows");
		foreach (XmlNode node in xml.XmlDoc.DocumentElement.ChildNodes)
		{
			XmlElement element = node as XmlElement;
			if (element == null || element.Name != "window_group")
			{
				continue;
			}
			XUiWindowGroup group = new XUiWindowGroup(element.GetAttribute("name"), this);
			group.Controller = this.CreateController(element, null, group);
			this.WindowGroups.Add(group);
			this.playerUI.windowManager.Add(group.Id, group);
		}
		this.calloutWindow = this.GetChildByType<XUiC_GamepadCalloutWindow>();
		this.currentToolTip = this.GetChildByType<XUiC_ToolTip>();
		for (int i = 0; i < this.WindowGroups.Count; i++)
		{
			this.WindowGroups[i].Controller.Init();
		}
	}

	// The element's controller attribute names the XUiC_ class; the element name picks the view.
	private XUiController CreateController(XmlElement _element, XUiController _parent, XUiWindowGroup _group)
	{
		XUiController controller;
		string controllerName = _element.GetAttribute("controller");
		if (controllerName.Length > 0)
		{
			Type type = typeof(XUi).Assembly.GetType("XUiC_" + controllerName);
			if (type == null || !typeof(XUiController).IsAssignableFrom(type))
			{
				Log.Error("XUi controller 'XUiC_" + controllerName + "' not found");
				controller = new XUiController();
			}
			else
			{
				controller = (XUiController)Activator.CreateInstance(type);
			}
		}
		else
		{
			controller = new XUiController();
		}
		string id = _element.GetAttribute("name");
		XUiView view;
		switch (_element.Name)
		{
			case "label":
				view = new XUiV_Label(id) { Text = _element.GetAttribute("text") };
				break;
			case "button":
				view = new XUiV_Button(id) { DefaultSpriteName = _element.GetAttribute("sprite") };
				break;
			case "texture":
				string[] size = _element.GetAttribute("size").Split(',');
				view = new XUiV_Texture(id) { Size = new Vector2i(int.Parse(size[0]), int.Parse(size[1])) };
				break;
			case "sprite":
				view = new XUiV_Sprite(id) { SpriteName = _element.GetAttribute("sprite") };
				break;
			default:
				view = new XUiView(id);
				break;
		}
		view.IsVisible = _element.GetAttribute("visible") != "false";
		controller.ViewComponent = view;
		controller.xui = this;
		controller.windowGroup = _group;
		controller.Parent = _parent;
		foreach (XmlNode node in _element.ChildNodes)
		{
			XmlElement child = node as XmlElement;
			if (child != null)
			{
				controller.children.Add(this.CreateController(child, controller, _group));
			}
		}
		return controller;
	}

	public XUiController FindWindowGroupByName(string _name)
	{
		for (int i = 0; i < this.WindowGroups.Count; i++)
		{
			if (this.WindowGroups[i].Id == _name)
			{
				return this.WindowGroups[i].Controller;
			}
		}
		return null;
	}

	public T GetChildByType<T>() where T : XUiController
	{
		for (int i = 0; i < this.WindowGroups.Count; i++)
		{
			XUiController root = this.WindowGroups[i].Controller;
			T found = (root as T) ?? root.GetChildByType<T>();
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	// The gamepad's right stick pages: right to the next page, left to the previous one.
	public static void HandlePaging(XUi _xui, Action _pageUp, Action _pageDown)
	{
		if (_xui.playerUI == null || _xui.playerUI.playerInput == null || _xui.playerUI.playerInput.GUIActions == null)
		{
			return;
		}
		PlayerActionsGUI actions = _xui.playerUI.playerInput.GUIActions;
		if (actions.RightStickRight.WasPressed)
		{
			_pageUp();
		}
		else if (actions.RightStickLeft.WasPressed)
		{
			_pageDown();
		}
	}

	private void Update()
	{
		for (int i = 0; i < this.WindowGroups.Count; i++)
		{
			if (this.WindowGroups[i].isShowing)
			{
				this.WindowGroups[i].Controller.Update(Time.deltaTime);
			}
		}
	}

	private void OnDestroy()
	{
		for (int i = 0; i < this.WindowGroups.Count; i++)
		{
			this.WindowGroups[i].Controller.Cleanup();
		}
	}

	private XUiM_PlayerInventory playerInventory;
}
