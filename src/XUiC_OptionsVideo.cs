using System;

// The video options screen; OnSettingsChanged tells listeners the graphics settings changed.
public class XUiC_OptionsVideo
{
	public static Action OnSettingsChanged;
}
