using System.Collections.Generic;

// A row of category buttons: pressing one selects it (pressing it again unselects it when
// allowed) and reports the change. The creative filters fill it from the items' groups and the
// blocks' filter tags.
public class XUiC_CategoryList : XUiController
{
	public event XUiEvent_CategoryChangedEventHandler CategoryChanged;

	public bool AllowUnselect;

	public XUiC_CategoryEntry CurrentCategory
	{
		get
		{
			return this.currentCategory;
		}
		set
		{
			this.currentCategory = value;
			for (int i = 0; i < this.entries.Length; i++)
			{
				XUiV_Button button = this.entries[i].ViewComponent as XUiV_Button;
				if (button != null)
				{
					button.Selected = this.entries[i] == value;
				}
			}
			if (this.CategoryChanged != null)
			{
				if (value == null)
				{
					this.CategoryChanged("", "", "");
				}
				else
				{
					this.CategoryChanged(value.CategoryName, value.CategoryDisplayName, value.SpriteName);
				}
			}
		}
	}

	public override void Init()
	{
		base.Init();
		XUiController[] found = base.GetChildrenByType<XUiC_CategoryEntry>(null);
		this.entries = new XUiC_CategoryEntry[found.Length];
		for (int i = 0; i < found.Length; i++)
		{
			this.entries[i] = (XUiC_CategoryEntry)found[i];
			this.entries[i].OnPress += this.Entry_OnPress;
		}
	}

	private void Entry_OnPress(XUiController _sender, OnPressEventArgs _e)
	{
		XUiC_CategoryEntry entry = (XUiC_CategoryEntry)_sender;
		if (entry.CategoryName == "")
		{
			return;
		}
		if (entry == this.currentCategory)
		{
			if (this.AllowUnselect)
			{
				this.CurrentCategory = null;
			}
			return;
		}
		this.CurrentCategory = entry;
	}

	// The filter is the creative window's search type: 1 lists the blocks' material categories
	// (filter tags starting with "MC"), 2 the items' groups, anything else nothing.
	public void SetupCategoriesBasedOnCreativeFilter(int _filter)
	{
		List<string> names = new List<string>();
		if (_filter == 1)
		{
			for (int i = 0; i < Block.list.Length; i++)
			{
				if (Block.list[i] != null && Block.list[i].FilterTags != null)
				{
					XUiC_CategoryList.AddTags(names, Block.list[i].FilterTags, "MC");
				}
			}
		}
		else if (_filter == 2)
		{
			for (int i = Block.ItemsStartHere; i < ItemClass.list.Length; i++)
			{
				if (ItemClass.list[i] != null)
				{
					XUiC_CategoryList.AddTags(names, ItemClass.list[i].Groups, "");
				}
			}
		}
		this.SetCategories(names);
	}

	// The sub-categories of a block material category: the filter tags starting with "SC" of the
	// blocks tagged with it. An empty category gives an empty list.
	public void SetupCategoriesForCreativeMaterialFilter(string _category)
	{
		List<string> names = new List<string>();
		if (_category != "")
		{
			for (int i = 0; i < Block.list.Length; i++)
			{
				if (Block.list[i] != null && Block.list[i].FilterTags != null && System.Array.IndexOf(Block.list[i].FilterTags, _category) >= 0)
				{
					XUiC_CategoryList.AddTags(names, Block.list[i].FilterTags, "SC");
				}
			}
		}
		this.SetCategories(names);
	}

	private static void AddTags(List<string> _names, string[] _tags, string _prefix)
	{
		for (int i = 0; i < _tags.Length; i++)
		{
			if (_tags[i].StartsWith(_prefix) && !_names.Contains(_tags[i]))
			{
				_names.Add(_tags[i]);
			}
		}
	}

	// Fills the entries in order and blanks the rest; a selected category stays selected if the
	// list still shows it, without reporting a change.
	private void SetCategories(List<string> _names)
	{
		string selected = this.currentCategory != null ? this.currentCategory.CategoryName : null;
		if (_names.Count > this.entries.Length)
		{
			Log.Warning("Category list '" + this.ViewId + "' shows " + this.entries.Length + " of " + _names.Count + " categories");
		}
		for (int i = 0; i < this.entries.Length; i++)
		{
			string name = i < _names.Count ? _names[i] : "";
			this.entries[i].CategoryName = name;
			this.entries[i].CategoryDisplayName = name == "" ? "" : Localization.Get(name);
		}
		this.currentCategory = null;
		for (int i = 0; i < this.entries.Length; i++)
		{
			if (selected != null && this.entries[i].CategoryName == selected)
			{
				this.currentCategory = this.entries[i];
			}
			XUiV_Button button = this.entries[i].ViewComponent as XUiV_Button;
			if (button != null)
			{
				button.Selected = this.entries[i] == this.currentCategory;
			}
		}
	}

	private XUiC_CategoryEntry[] entries = new XUiC_CategoryEntry[0];

	private XUiC_CategoryEntry currentCategory;
}
