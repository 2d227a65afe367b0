public delegate void XUiEvent_CategoryChangedEventHandler(string _categoryName, string _categoryDisplayName, string _spriteName);
