public delegate void XUiEvent_PageNumberChangedEventHandler(int _pageNumber);
