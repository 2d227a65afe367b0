public delegate void XUiEvent_OnHoverEventHandler(XUiController _sender, OnHoverEventArgs _e);
