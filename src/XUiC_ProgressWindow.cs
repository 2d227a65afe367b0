using System;

/// <summary>
/// The progress window; world generation shows its steps in it off the dedicated
/// server.
/// </summary>
public class XUiC_ProgressWindow
{
	private static bool isOpen;

	public static string Text { get; private set; }

	public static bool IsWindowOpen()
	{
		return isOpen;
	}

	public static void Open(LocalPlayerUI _playerUi, string _text, Action _escapeDelegate, bool _modal, bool _escClosable, bool _closeOpenWindows, bool _useShadow)
	{
		isOpen = true;
		Text = _text;
	}

	public static void SetText(LocalPlayerUI _playerUi, string _text, bool _showDots)
	{
		Text = _text;
	}

	public static void Close(LocalPlayerUI _playerUi)
	{
		isOpen = false;
	}
}
