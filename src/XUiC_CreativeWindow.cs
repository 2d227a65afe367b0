/*
 * Builds the creative-menu browser list from the global block and item tables and hands it to a
 * CreativeStackGrid for display. The list is filtered by search type, creative mode, the dev-block
 * toggle, favorites, category and sub-category, and search text. Every filter change funnels into
 * GetItemStackData, which rebuilds items, resets this window's page and the grid's page to 0,
 * filters by name into currentItems and passes that array to the grid's SetSlots. Page-button
 * presses, scrolling and gamepad paging all call the same two handlers, which move this window's
 * page and the grid's page together.
 */
using System;
using System.Collections.Generic;
using GUI_2;
using InControl;
using UniLinq;

public class XUiC_CreativeWindow : XUiController
{
    /// <summary>
    /// Raised from the Page setter with the zero-based page number.
    /// </summary>
    public event XUiEvent_PageNumberChangedEventHandler PageNumberChanged;

    public XUiC_CreativeWindow.SearchTypes SearchType
    {
        get
        {
            return this.searchType;
        }
        set
        {
            // Stores the new search type, updates the header icon and button highlights to match,
            // then resets the category lists through HandleFilterIndexChanged.
            this.searchType = value;
            switch (this.searchType)
            {
                case XUiC_CreativeWindow.SearchTypes.All:
                    ((XUiV_Sprite)this.windowicon.ViewComponent).SpriteName = ((XUiV_Button)this.allButton.ViewComponent).DefaultSpriteName;
                    ((XUiV_Button)this.allButton.ViewComponent).Selected = true;
                    ((XUiV_Button)this.itemButton.ViewComponent).Selected = false;
                    ((XUiV_Button)this.blockButton.ViewComponent).Selected = false;
                    // The handler is detached while the sub-category list is rebuilt and cleared,
                    // so the reset does not reach SubCategoryList_CategoryChanged and rebuild the
                    // stack list part-way through.
                    this.subCategoryList.CategoryChanged -= new XUiEvent_CategoryChangedEventHandler(this.SubCategoryList_CategoryChanged);
                    this.subCategoryList.SetupCategoriesForCreativeMaterialFilter("");
                    this.subCategoryList.CurrentCategory = null;
                    this.subCategoryList.CategoryChanged += new XUiEvent_CategoryChangedEventHandler(this.SubCategoryList_CategoryChanged);
                    break;
                case XUiC_CreativeWindow.SearchTypes.Blocks:
                    ((XUiV_Sprite)this.windowicon.ViewComponent).SpriteName = ((XUiV_Button)this.blockButton.ViewComponent).DefaultSpriteName;
                    ((XUiV_Button)this.allButton.ViewComponent).Selected = false;
                    ((XUiV_Button)this.itemButton.ViewComponent).Selected = false;
                    ((XUiV_Button)this.blockButton.ViewComponent).Selected = true;
                    this.subCategoryList.CategoryChanged -= new XUiEvent_CategoryChangedEventHandler(this.SubCategoryList_CategoryChanged);
                    this.subCategoryList.SetupCategoriesForCreativeMaterialFilter("");
                    this.subCategoryList.CurrentCategory = null;
                    this.subCategoryList.CategoryChanged += new XUiEvent_CategoryChangedEventHandler(this.SubCategoryList_CategoryChanged);
                    break;
                case XUiC_CreativeWindow.SearchTypes.Items:
                    ((XUiV_Sprite)this.windowicon.ViewComponent).SpriteName = ((XUiV_Button)this.itemButton.ViewComponent).DefaultSpriteName;
                    ((XUiV_Button)this.allButton.ViewComponent).Selected = false;
                    ((XUiV_Button)this.itemButton.ViewComponent).Selected = true;
                    ((XUiV_Button)this.blockButton.ViewComponent).Selected = false;
                    // In Items mode the sub-categories are rebuilt with the handler still
                    // attached, and CurrentCategory is not cleared.
                    this.subCategoryList.SetupCategoriesForCreativeMaterialFilter("");
                    break;
            }
            this.HandleFilterIndexChanged();
        }
    }

    public int Page
    {
        get
        {
            return this.page;
        }
        set
        {
            this.page = value;
            // The label is one-based, so page 0 shows "1".
            this.pageNumber.Text = (this.page + 1).ToString();
            if (this.PageNumberChanged != null)
            {
                this.PageNumberChanged(this.page);
            }
        }
    }

    public override void Init()
    {
        base.Init();
        this.windowicon = base.GetChildById("windowicon");
        this.headerName = (XUiV_Label)base.GetChildById("windowName").ViewComponent;
        this.resultCount = (XUiV_Label)base.GetChildById("resultCount").ViewComponent;
        base.GetChildById("pageUp").OnPress += new XUiEvent_OnPressEventHandler(this.HandlePageUpPress);
        base.GetChildById("pageDown").OnPress += new XUiEvent_OnPressEventHandler(this.HandlePageDownPress);
        // The delegates are created once here, so Update passes the same instances to
        // XUi.HandlePaging every frame.
        this.handlePageDownAction = new Action(this.HandlePageDown);
        this.handlePageUpAction = new Action(this.HandlePageUp);
        this.pageNumber = (XUiV_Label)base.GetChildById("pageNumber").ViewComponent;
        // Scrolling over any direct child, over the window itself, or over any grid slot (hooked
        // up below) pages the list.
        for (int i = 0; i < this.children.Count; i++)
        {
            this.children[i].OnScroll += this.HandleOnScroll;
        }
        this.OnScroll += this.HandleOnScroll;
        this.allButton = base.GetChildById("all");
        this.allButton.OnPress += this.AllButton_OnPress;
        this.itemButton = base.GetChildById("items");
        this.itemButton.OnPress += this.ItemButton_OnPress;
        this.blockButton = base.GetChildById("blocks");
        this.blockButton.OnPress += this.BlockButton_OnPress;
        // After these three assignments, index 0 holds blockButton and index 1 holds itemButton;
        // these are the two buttons IncrementFilter cycles through.
        this.filterButtons[0] = this.allButton;
        this.filterButtons[0] = this.blockButton;
        this.filterButtons[1] = this.itemButton;
        this.simpleClickButton = base.GetChildById("simplepickup");
        this.simpleClickButton.OnPress += this.SimpleClickButton_OnPress;
        this.simpleClickButton.OnHover += this.SimpleClickButton_OnHover;
        this.devBlockButton = base.GetChildById("devblocks");
        this.devBlockButton.OnPress += this.DevBlockButton_OnPress;
        this.devBlockButton.OnHover += this.DevBlockButton_OnHover;
        XUiController favoritesButton = base.GetChildById("favorites");
        favoritesButton.OnPress += this.HandleFavoritesChanged;
        this.favorites = (XUiV_Button)favoritesButton.ViewComponent;
        // The grid is found through the parent, so it is a sibling of this window rather than one
        // of its children.
        this.creativeGrid = this.Parent.GetChildByType<XUiC_CreativeStackGrid>();
        XUiController[] creativeStacks = this.creativeGrid.GetChildrenByType<XUiC_CreativeStack>(null);
        for (int i = 0; i < creativeStacks.Length; i++)
        {
            creativeStacks[i].OnScroll += this.HandleOnScroll;
        }
        // The search box is looked up from the window group's controller, not from this window's
        // own children.
        this.txtInput = (XUiC_TextInput)base.windowGroup.Controller.GetChildById("searchInput");
        if (this.txtInput != null)
        {
            this.txtInput.OnChangeHandler += this.HandleOnChangedHandler;
            this.txtInput.Text = "";
        }
        this.lblDevBlocks = Localization.Get("lblDevBlocks");
        this.lblSimpleClick = Localization.Get("lblSimpleClick");
        this.lblAll = Localization.Get("lblAll");
        this.lblAllBlocks = Localization.Get("lblAllBlocks");
        this.lblAllItems = Localization.Get("lblAllItems");
        // Used as a format string, with the filtered result count filling placeholder 0 in
        // FilterByName.
        this.lblTotal = Localization.Get("lblTotalItems");
        this.categoryList = (XUiC_CategoryList)base.GetChildById("categories");
        this.subCategoryList = (XUiC_CategoryList)base.GetChildById("subCategories");
        if (this.categoryList != null)
        {
            this.categoryList.AllowUnselect = true;
        }
        if (this.subCategoryList != null)
        {
            this.subCategoryList.AllowUnselect = true;
        }
        // Running the setter here builds the category lists and attaches their handlers; the stack
        // list itself is first built in OnOpen.
        this.SearchType = XUiC_CreativeWindow.SearchTypes.All;
    }

    private void HandleFavoritesChanged(XUiController _sender, EventArgs _e)
    {
        // Toggling favorites rebuilds the list through Refresh; favorites are only applied in
        // GetAllItems and GetAllBlocks.
        this.showFavorites = !this.showFavorites;
        this.favorites.Selected = this.showFavorites;
        this.Refresh();
    }

    private void CategoryList_CategoryChanged(string _categoryName, string _categoryDisplayName, string _spriteName)
    {
        // Only Blocks mode derives material sub-categories from the chosen main category; the
        // other modes reset the sub-category filter to empty.
        if (this.searchType == XUiC_CreativeWindow.SearchTypes.Blocks)
        {
            this.subCategoryList.CategoryChanged -= new XUiEvent_CategoryChangedEventHandler(this.SubCategoryList_CategoryChanged);
            this.subCategoryList.SetupCategoriesForCreativeMaterialFilter(_categoryName);
            this.subCategoryList.CategoryChanged += new XUiEvent_CategoryChangedEventHandler(this.SubCategoryList_CategoryChanged);
        }
        else
        {
            this.subCategoryList.SetupCategoriesForCreativeMaterialFilter("");
        }
        this.GetItemStackData(this.txtInput.Text);
        this.IsDirty = true;
    }

    private void SubCategoryList_CategoryChanged(string _categoryName, string _categoryDisplayName, string _spriteName)
    {
        this.GetItemStackData(this.txtInput.Text);
        this.IsDirty = true;
    }

    private void DevBlockButton_OnHover(XUiController _sender, OnHoverEventArgs _e)
    {
        // Leaving the button clears the tooltip by setting it to an empty string.
        this.xui.currentToolTip.ToolTip = (_e.IsOver ? this.lblDevBlocks : "");
    }

    private void SimpleClickButton_OnHover(XUiController _sender, OnHoverEventArgs _e)
    {
        this.xui.currentToolTip.ToolTip = (_e.IsOver ? this.lblSimpleClick : "");
    }

    private void HandleOnChangedHandler(XUiController _sender, string _text, bool _changeFromCode)
    {
        // New search text always returns to the first page, in the same sequence Refresh uses.
        this.Page = 0;
        this.creativeGrid.Page = 0;
        this.GetItemStackData(this.txtInput.Text);
        this.creativeGrid.SetSlots(this.currentItems.ToArray());
    }

    private void AllButton_OnPress(XUiController _sender, EventArgs _e)
    {
        this.SearchType = XUiC_CreativeWindow.SearchTypes.All;
        this.GetItemStackData(this.txtInput.Text);
        // currentFilterIndex records this mode's position in filterButtons for IncrementFilter;
        // All and Blocks both record 0.
        this.currentFilterIndex = 0;
        this.IsDirty = true;
    }

    private void ItemButton_OnPress(XUiController _sender, EventArgs _e)
    {
        this.SearchType = XUiC_CreativeWindow.SearchTypes.Items;
        this.GetItemStackData(this.txtInput.Text);
        this.currentFilterIndex = 1;
        this.IsDirty = true;
    }

    private void BlockButton_OnPress(XUiController _sender, EventArgs _e)
    {
        this.SearchType = XUiC_CreativeWindow.SearchTypes.Blocks;
        this.GetItemStackData(this.txtInput.Text);
        this.currentFilterIndex = 0;
        this.IsDirty = true;
    }

    private void DevBlockButton_OnPress(XUiController _sender, EventArgs _e)
    {
        ((XUiV_Button)this.devBlockButton.ViewComponent).Selected = !this.showDevBlocks;
        this.showDevBlocks = !this.showDevBlocks;
        // showDevBlocks is passed as _bShowUserHidden, which also admits entries of other creative
        // modes, though None and Test stay excluded.
        this.GetItemStackData(this.txtInput.Text);
    }

    private void SimpleClickButton_OnPress(XUiController _sender, EventArgs _e)
    {
        ((XUiV_Button)this.simpleClickButton.ViewComponent).Selected = !this.simpleClick;
        this.simpleClick = !this.simpleClick;
        // The new flag is pushed to every grid slot on each toggle; the slots keep it until the
        // next toggle.
        XUiController[] creativeStacks = this.creativeGrid.GetChildrenByType<XUiC_CreativeStack>(null);
        for (int i = 0; i < creativeStacks.Length; i++)
        {
            ((XUiC_CreativeStack)creativeStacks[i]).SimpleClick = this.simpleClick;
        }
    }

    private void HandleOnScroll(XUiController _sender, OnScrollEventArgs _e)
    {
        // A positive delta calls HandlePageDown, which goes back a page; a zero or negative delta
        // calls HandlePageUp, which goes forward.
        if (_e.Delta > 0f)
        {
            this.HandlePageDown();
            return;
        }
        this.HandlePageUp();
    }

    private void HandlePageDownPress(XUiController _sender, EventArgs _e)
    {
        this.HandlePageDown();
    }

    private void HandlePageDown()
    {
        // Already on the first page, so there is nothing to do.
        if (this.page <= 0)
        {
            return;
        }
        this.Page--;
        // The grid's Page setter only marks it dirty; the slots change on its next visible Update.
        this.creativeGrid.Page = this.page;
    }

    private void HandlePageUpPress(XUiController _sender, EventArgs _e)
    {
        this.HandlePageUp();
    }

    private void HandlePageUp()
    {
        // With length 40 and 85 results, page 0 (40 < 85) and page 1 (80 < 85) advance, but page 2
        // (120 >= 85) is the last page.
        if ((this.page + 1) * this.length >= this.currentItems.Count)
        {
            return;
        }
        this.Page++;
        this.creativeGrid.Page = this.page;
    }

    private void GetItemStackData(string _name)
    {
        // A null search text is treated as empty, which disables the name filter.
        if (_name == null)
        {
            _name = "";
        }
        // The unfiltered list is rebuilt from scratch on every call, so earlier filter state never
        // accumulates.
        this.items.Clear();
        switch (this.searchType)
        {
            case XUiC_CreativeWindow.SearchTypes.All:
                this.items.AddRange(this.GetAllItemsAndBlocks(this.showDevBlocks));
                break;
            case XUiC_CreativeWindow.SearchTypes.Blocks:
                this.items.AddRange(this.GetAllBlocks(this.showDevBlocks));
                break;
            case XUiC_CreativeWindow.SearchTypes.Items:
                this.items.AddRange(this.GetAllItems(this.showDevBlocks));
                break;
        }
        // The page size is copied from the grid here because HandlePageUp compares against it.
        this.length = this.creativeGrid.Length;
        this.Page = 0;
        this.creativeGrid.Page = 0;
        this.FilterByName(_name);
        this.creativeGrid.SetSlots(this.currentItems.ToArray());
    }

    private void HandleFilterIndexChanged()
    {
        this.categoryList.CategoryChanged -= new XUiEvent_CategoryChangedEventHandler(this.CategoryList_CategoryChanged);
        this.categoryList.SetupCategoriesBasedOnCreativeFilter((int)this.searchType);
        this.categoryList.CurrentCategory = null;
        this.categoryList.CategoryChanged += new XUiEvent_CategoryChangedEventHandler(this.CategoryList_CategoryChanged);
    }

    public void Refresh()
    {
        this.Page = 0;
        this.creativeGrid.Page = 0;
        this.GetItemStackData(this.txtInput.Text);
        this.creativeGrid.SetSlots(this.currentItems.ToArray());
    }

    /// <summary>
    /// Keeps an entry if the search text appears in its internal name or its localized name,
    /// compared without regard to case, or if its item-or-block id equals the trimmed text. For
    /// example, " 42 " matches id 42 by the id test, while the name tests use the untrimmed text.
    /// </summary>
    public void FilterByName(string _name)
    {
        this.currentItems.Clear();
        for (int i = 0; i < this.items.Count; i++)
        {
            if (_name != "")
            {
                ItemClass itemClass = this.items[i].itemValue.ItemClass;
                string localizedName = itemClass.GetLocalizedItemName();
                if (localizedName == null)
                {
                    // Falls back to looking up the class name in Localization when the class has
                    // no localized name of its own.
                    localizedName = Localization.Get(itemClass.Name);
                }
                if (!itemClass.Name.ContainsCaseInsensitive(_name) && !localizedName.ContainsCaseInsensitive(_name) && this.items[i].itemValue.GetItemOrBlockId().ToString() != _name.Trim())
                {
                    continue;
                }
                this.currentItems.Add(this.items[i]);
            }
            else
            {
                this.currentItems.Add(this.items[i]);
            }
        }
        // The count shown is the filtered count, not the size of the unfiltered list.
        this.resultCount.Text = string.Format(this.lblTotal, this.currentItems.Count.ToString());
    }

    /// <summary>
    /// Ids below Block.ItemsStartHere are blocks and the ids above them are items. Unlike
    /// GetAllItems and GetAllBlocks, this ignores favorites and categories and returns the entries
    /// in id order without sorting.
    /// </summary>
    public List<ItemStack> GetAllItemsAndBlocks(bool _bShowUserHidden = false)
    {
        this.headerName.Text = this.lblAll;
        List<ItemStack> list = new List<ItemStack>();
        for (int i = 0; i < Block.ItemsStartHere + ItemClass.list.Length; i++)
        {
            if (i < Block.ItemsStartHere)
            {
                if (Block.list[i] == null)
                {
                    continue;
                }
                EnumCreativeMode creativeMode = Block.list[i].CreativeMode;
                // A block is skipped if it is missing or its mode is None or Test. Otherwise it is
                // kept when its mode is All, when it matches currentCreativeMode, or when hidden
                // entries are requested.
                if (creativeMode == EnumCreativeMode.None || creativeMode == EnumCreativeMode.Test || (creativeMode != EnumCreativeMode.All && this.currentCreativeMode != creativeMode && !_bShowUserHidden))
                {
                    continue;
                }
            }
            ItemClass itemClass = ItemClass.GetForId(i);
            // Blocks only need an ItemClass here because their mode was already checked above;
            // items get the same mode test inline.
            if (itemClass != null && (i < Block.ItemsStartHere || (itemClass.CreativeMode != EnumCreativeMode.None && itemClass.CreativeMode != EnumCreativeMode.Test && (itemClass.CreativeMode == EnumCreativeMode.All || this.currentCreativeMode == itemClass.CreativeMode || _bShowUserHidden))))
            {
                ItemValue itemValue = new ItemValue(i, true);
                itemValue.Meta = itemValue.ItemClass.GetInitialMetadata(itemValue);
                // Each entry is a full stack, sized by its class's Stacknumber.
                list.Add(new ItemStack(itemValue, ItemClass.GetForId(i).Stacknumber.Value));
            }
        }
        return list;
    }

    public ItemStack[] GetAllItems(bool _bShowUserHidden = false)
    {
        if (this.categoryList.CurrentCategory == null)
        {
            this.headerName.Text = this.lblAllItems;
        }
        else
        {
            this.headerName.Text = Localization.Get("xuiItems") + " | " + this.categoryList.CurrentCategory.CategoryDisplayName;
        }
        List<ItemStack> list = new List<ItemStack>();
        for (int i = Block.ItemsStartHere; i < Block.ItemsStartHere + ItemClass.list.Length; i++)
        {
            ItemClass itemClass = ItemClass.GetForId(i);
            // With favorites on, only ids in the player's favorite set, cast to ushort, pass.
            if (itemClass != null && itemClass.CreativeMode != EnumCreativeMode.None && itemClass.CreativeMode != EnumCreativeMode.Test && (itemClass.CreativeMode == EnumCreativeMode.All || this.currentCreativeMode == itemClass.CreativeMode || _bShowUserHidden) && (!this.showFavorites || this.xui.playerUI.entityPlayer.favoriteCreativeStacks.Contains((ushort)i)))
            {
                if (this.categoryList.CurrentCategory != null)
                {
                    bool inCategory = false;
                    for (int j = 0; j < itemClass.Groups.Length; j++)
                    {
                        // An item is kept if any of its Groups equals the selected category name.
                        if (itemClass.Groups[j] == this.categoryList.CurrentCategory.CategoryName)
                        {
                            inCategory = true;
                        }
                    }
                    if (!inCategory)
                    {
                        continue;
                    }
                }
                ItemValue itemValue = new ItemValue(i, true);
                itemValue.Meta = itemValue.ItemClass.GetInitialMetadata(itemValue);
                list.Add(new ItemStack(itemValue, ItemClass.GetForId(i).Stacknumber.Value));
            }
        }
        // The result is ordered by the item class's SortOrder rather than by id.
        return (from stack in list
                orderby stack.itemValue.ItemClass.SortOrder
                select stack).ToArray<ItemStack>();
    }

    public ItemStack[] GetAllBlocks(bool _bShowUserHidden = false)
    {
        if (this.categoryList.CurrentCategory == null)
        {
            this.headerName.Text = this.lblAllBlocks;
        }
        else if (this.subCategoryList.CurrentCategory == null)
        {
            this.headerName.Text = Localization.Get("xuiBlocks") + " | " + this.categoryList.CurrentCategory.CategoryDisplayName;
        }
        else
        {
            this.headerName.Text = string.Concat(new string[]
            {
                Localization.Get("xuiBlocks"),
                " | ",
                this.categoryList.CurrentCategory.CategoryDisplayName,
                " | ",
                this.subCategoryList.CurrentCategory.CategoryDisplayName
            });
        }
        List<ItemStack> list = new List<ItemStack>();
        for (int i = 0; i < Block.ItemsStartHere; i++)
        {
            if (Block.list[i] != null)
            {
                EnumCreativeMode creativeMode = Block.list[i].CreativeMode;
                if (creativeMode != EnumCreativeMode.None && creativeMode != EnumCreativeMode.Test && (creativeMode == EnumCreativeMode.All || this.currentCreativeMode == creativeMode || _bShowUserHidden) && ItemClass.GetForId(i) != null && (!this.showFavorites || this.xui.playerUI.entityPlayer.favoriteCreativeStacks.Contains((ushort)i)))
                {
                    // Each selected category or sub-category must equal one of the block's
                    // FilterTags, and an unselected one counts as matched. A block with null
                    // FilterTags is therefore dropped whenever either filter is set.
                    if (this.categoryList.CurrentCategory != null || this.subCategoryList.CurrentCategory != null)
                    {
                        bool categoryMatched = this.categoryList.CurrentCategory == null;
                        bool subCategoryMatched = this.subCategoryList.CurrentCategory == null;
                        if (Block.list[i].FilterTags != null)
                        {
                            for (int j = 0; j < Block.list[i].FilterTags.Length; j++)
                            {
                                if (this.categoryList.CurrentCategory != null && Block.list[i].FilterTags[j] == this.categoryList.CurrentCategory.CategoryName)
                                {
                                    categoryMatched = true;
                                }
                                if (this.subCategoryList.CurrentCategory != null && Block.list[i].FilterTags[j] == this.subCategoryList.CurrentCategory.CategoryName)
                                {
                                    subCategoryMatched = true;
                                }
                            }
                        }
                        if (!categoryMatched || !subCategoryMatched)
                        {
                            continue;
                        }
                    }
                    ItemValue itemValue = new ItemValue(i, true);
                    itemValue.Meta = itemValue.ItemClass.GetInitialMetadata(itemValue);
                    list.Add(new ItemStack(itemValue, ItemClass.GetForId(i).Stacknumber.Value));
                }
            }
        }
        // Blocks are ordered by the SortOrder on the Block entry itself.
        return (from stack in list
                orderby Block.list[stack.itemValue.type].SortOrder
                select stack).ToArray<ItemStack>();
    }

    public void HandleSplitScreen(bool isSplitScreen)
    {
        // Forwards the split-screen state to every text input under this window, including the
        // search box if it is a child.
        XUiController[] textInputs = base.GetChildrenByType<XUiC_TextInput>(null);
        for (int i = 0; i < textInputs.Length; i++)
        {
            ((XUiC_TextInput)textInputs[i]).HandleSplitScreenChanged(isSplitScreen);
        }
    }

    public override void OnOpen()
    {
        base.OnOpen();
        // Edit mode uses Debug, and any other mode uses Player; without the dev-block toggle, only
        // entries whose mode is All or matches this value are listed.
        this.currentCreativeMode = (GameManager.Instance.IsEditMode() ? EnumCreativeMode.Debug : EnumCreativeMode.Player);
        this.txtInput.Text = "";
        this.txtInput.SetSelected(true);
        this.GetItemStackData(this.txtInput.Text);
        this.IsDirty = true;
        // When both the game stat and the preference disable the creative menu, every window is
        // closed right after opening.
        if (!GameStats.GetBool(EnumGameStats.IsCreativeMenuEnabled) && !GamePrefs.GetBool(EnumGamePrefs.CreativeMenuEnabled))
        {
            this.xui.playerUI.windowManager.CloseAllOpenWindows(null, false);
        }
        // Clearing before adding keeps repeated opens from stacking duplicate callouts.
        this.xui.calloutWindow.ClearCallouts(XUiC_GamepadCalloutWindow.CalloutType.MenuPaging);
        this.xui.calloutWindow.AddCallout(UIUtils.ButtonIcon.RightStickLeftRight, "igcoPaging", XUiC_GamepadCalloutWindow.CalloutType.MenuPaging);
        this.xui.calloutWindow.ClearCallouts(XUiC_GamepadCalloutWindow.CalloutType.MenuCategory);
        this.xui.calloutWindow.AddCallout(UIUtils.ButtonIcon.LeftTrigger, "igcoCategoryLeft", XUiC_GamepadCalloutWindow.CalloutType.MenuCategory);
        this.xui.calloutWindow.AddCallout(UIUtils.ButtonIcon.RightTrigger, "igcoCategoryRight", XUiC_GamepadCalloutWindow.CalloutType.MenuCategory);
        this.xui.calloutWindow.EnableCallouts(XUiC_GamepadCalloutWindow.CalloutType.MenuCategory, 0f);
    }

    public override void OnClose()
    {
        base.OnClose();
        this.xui.currentToolTip.ToolTip = "";
        this.xui.calloutWindow.DisableCallouts(XUiC_GamepadCalloutWindow.CalloutType.MenuPaging);
        this.xui.calloutWindow.DisableCallouts(XUiC_GamepadCalloutWindow.CalloutType.MenuCategory);
    }

    private void IncrementFilter(int _offset)
    {
        // NGUIMath.RepeatIndex wraps around the two buttons, so index 1 plus 1 gives 0 and index 0
        // minus 1 gives 1; Pressed simulates a click, so that button's OnPress handler switches
        // the mode.
        int index = NGUIMath.RepeatIndex(this.currentFilterIndex + _offset, FILTER_COUNT);
        this.filterButtons[index].Pressed(-1);
    }

    public override void Update(float _dt)
    {
        base.Update(_dt);
        if (!base.ViewComponent.IsVisible)
        {
            return;
        }
        // Gamepad paging reuses the same handlers as the page buttons and scrolling.
        XUi.HandlePaging(this.xui, this.handlePageUpAction, this.handlePageDownAction);
        if (null != this.xui.playerUI && this.xui.playerUI.playerInput != null && this.xui.playerUI.playerInput.GUIActions != null && this.xui.playerUI.windowManager.IsKeyShortcutsAllowed())
        {
            PlayerActionsGUI guiActions = this.xui.playerUI.playerInput.GUIActions;
            if (guiActions.PageDown.WasReleased)
            {
                // Returning here means PageDown takes precedence, so both releases in one frame
                // move the filter only once.
                this.IncrementFilter(-1);
                return;
            }
            if (guiActions.PageUp.WasReleased)
            {
                this.IncrementFilter(1);
            }
        }
    }

    private XUiV_Label headerName;

    private XUiV_Label pageNumber;

    private XUiV_Label resultCount;

    private XUiV_Button favorites;

    private XUiC_CreativeStackGrid creativeGrid;

    /// <summary>
    /// The zero-based current page, kept equal to the grid's Page by the paging handlers.
    /// </summary>
    private int page;

    /// <summary>
    /// The page size, equal to the grid's Length as of the last GetItemStackData.
    /// </summary>
    private int length;

    /// <summary>
    /// The unfiltered result for the current search type and toggles, before name filtering.
    /// </summary>
    private List<ItemStack> items = new List<ItemStack>();

    /// <summary>
    /// The name-filtered list that is sent to the grid and used for the page limit.
    /// </summary>
    private List<ItemStack> currentItems = new List<ItemStack>();

    private XUiController[] filterButtons = new XUiController[FILTER_COUNT];

    private EnumCreativeMode currentCreativeMode = EnumCreativeMode.Player;

    private bool simpleClick;

    private bool showDevBlocks;
    private XUiC_TextInput txtInput;
    private XUiController allButton;
    private XUiController itemButton;
    private XUiController blockButton;
    private XUiController simpleClickButton;
    private XUiController devBlockButton;

    private XUiController windowicon;
    protected XUiC_CategoryList categoryList;
    protected XUiC_CategoryList subCategoryList;

    private XUiC_CreativeWindow.SearchTypes searchType;

    private string lblDevBlocks;

    private string lblSimpleClick;

    private string lblAll;

    private string lblAllBlocks;

    private string lblAllItems;

    private string lblTotal;

    private const int FILTER_COUNT = 2;

    /// <summary>
    /// Position in filterButtons that IncrementFilter steps from.
    /// </summary>
    private int currentFilterIndex;

    private Action handlePageDownAction;

    private Action handlePageUpAction;

    private bool showFavorites;

    /// <summary>
    /// The numeric value is passed to SetupCategoriesBasedOnCreativeFilter, so the order All=0,
    /// Blocks=1, Items=2 matters.
    /// </summary>
    public enum SearchTypes
    {
        All,
        Blocks,
        Items
    }
}
