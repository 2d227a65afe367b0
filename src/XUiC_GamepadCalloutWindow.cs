using System.Collections.Generic;
using GUI_2;

// The gamepad hints: per kind of menu a list of button icons with their action text, shown while
// that kind is enabled.
public class XUiC_GamepadCalloutWindow : XUiController
{
	public Dictionary<XUiC_GamepadCalloutWindow.CalloutType, List<KeyValuePair<UIUtils.ButtonIcon, string>>> callouts = new Dictionary<XUiC_GamepadCalloutWindow.CalloutType, List<KeyValuePair<UIUtils.ButtonIcon, string>>>();

	public HashSet<XUiC_GamepadCalloutWindow.CalloutType> enabledTypes = new HashSet<XUiC_GamepadCalloutWindow.CalloutType>();

	public void AddCallout(UIUtils.ButtonIcon _icon, string _action, XUiC_GamepadCalloutWindow.CalloutType _type)
	{
		List<KeyValuePair<UIUtils.ButtonIcon, string>> list;
		if (!this.callouts.TryGetValue(_type, out list))
		{
			list = new List<KeyValuePair<UIUtils.ButtonIcon, string>>();
			this.callouts[_type] = list;
		}
		list.Add(new KeyValuePair<UIUtils.ButtonIcon, string>(_icon, Localization.Get(_action)));
	}

	public void ClearCallouts(XUiC_GamepadCalloutWindow.CalloutType _type)
	{
		this.callouts.Remove(_type);
	}

	public void EnableCallouts(XUiC_GamepadCalloutWindow.CalloutType _type, float _fadeTime = 0f)
	{
		this.enabledTypes.Add(_type);
	}

	public void DisableCallouts(XUiC_GamepadCalloutWindow.CalloutType _type)
	{
		this.enabledTypes.Remove(_type);
	}

	public void SetCalloutsEnabled(XUiC_GamepadCalloutWindow.CalloutType _type, bool _enabled)
	{
		if (_enabled)
		{
			this.EnableCallouts(_type, 0f);
			return;
		}
		this.DisableCallouts(_type);
	}

	public enum CalloutType
	{
		MenuPaging,
		MenuCategory
	}
}
