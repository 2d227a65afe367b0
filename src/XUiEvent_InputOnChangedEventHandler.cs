public delegate void XUiEvent_InputOnChangedEventHandler(XUiController _sender, string _text, bool _changeFromCode);
