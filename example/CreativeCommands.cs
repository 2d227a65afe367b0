// The creative menu job: builds the player's UI as the engine would, opens the menu, searches,
// filters and pages through it.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class CreativeCommands
{
	public static int Run(string[] _args)
	{
		// Everything after the first argument, joined by spaces, is the search text. With no such
		// arguments it is empty.
		string search = _args.Length > 1 ? string.Join(" ", _args, 1, _args.Length - 1) : "";
		ThreadManager.RunCoroutineSync(WorldStaticData.LoadAllXmlsCo());
		GamePrefs.Set(EnumGamePrefs.CreativeMenuEnabled, true);
		GameManager gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		gameManager.World = new World();
		EntityPlayerLocal player = new GameObject("Player").AddComponent<EntityPlayerLocal>();
		// One id is below Block.ItemsStartHere and one above it, so the favourites hold an entry
		// from each range.
		player.favoriteCreativeStacks.Add(4);
		player.favoriteCreativeStacks.Add((ushort)(Block.ItemsStartHere + 5));
		LocalPlayerUI playerUI = new GameObject("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		playerUI.entityPlayer = player;
		EngineLoop.RunFrame();

		playerUI.windowManager.Open("creative", true);
		EngineLoop.RunFrame();
		XUiController group = playerUI.xui.FindWindowGroupByName("creative");
		Console.WriteLine("open: creative " + playerUI.windowManager.IsWindowOpen("creative") + ", windowpaging " + playerUI.windowManager.IsWindowOpen("windowpaging") + ", selected tab " + playerUI.xui.GetChildByType<XUiC_WindowSelector>().Selected);
		PrintPages("opened", group);

		((XUiC_TextInput)group.GetChildById("searchInput")).Text = search;
		EngineLoop.RunFrame();
		PrintPages("search '" + search + "'", group);

		group.GetChildById("blocks").Pressed(-1);
		EngineLoop.RunFrame();
		PrintPages("blocks", group);

		PressCategory(group, "categories", "MC_building");
		PrintPages("blocks, category Building", group);

		PressCategory(group, "subCategories", "SC_wood");
		PrintPages("blocks, Building, Wood", group);

		group.GetChildById("favorites").Pressed(-1);
		EngineLoop.RunFrame();
		PrintPages("blocks, Building, Wood, favourites", group);

		playerUI.windowManager.Close("creative");
		Console.WriteLine("closed: creative " + playerUI.windowManager.IsWindowOpen("creative") + ", windowpaging " + playerUI.windowManager.IsWindowOpen("windowpaging"));
		return 0;
	}

	// Prints the labels and every page, pressing the page-up button until the page stops changing,
	// then goes back to the first page with the page-down button.
	private static void PrintPages(string _title, XUiController _group)
	{
		Console.WriteLine("== " + _title + ": " + Label(_group, "windowName") + ", " + Label(_group, "resultCount"));
		// The loop stops once pageUp leaves the number unchanged, so a single page prints once.
		while (true)
		{
			Console.WriteLine("  page " + Label(_group, "pageNumber") + ": " + string.Join(", ", PageNames(_group)));
			string before = Label(_group, "pageNumber");
			_group.GetChildById("pageUp").Pressed(-1);
			EngineLoop.RunFrame();
			if (Label(_group, "pageNumber") == before)
			{
				break;
			}
		}
		// Walks back so the next call starts from page 1.
		while (Label(_group, "pageNumber") != "1")
		{
			_group.GetChildById("pageDown").Pressed(-1);
			EngineLoop.RunFrame();
		}
	}

	// Presses the entry of the list that shows that category.
	private static void PressCategory(XUiController _group, string _list, string _category)
	{
		// Every entry with that name is pressed, with a frame run after each press.
		foreach (XUiController entry in _group.GetChildById(_list).GetChildrenByType<XUiC_CategoryEntry>(null))
		{
			if (((XUiC_CategoryEntry)entry).CategoryName == _category)
			{
				entry.Pressed(-1);
				EngineLoop.RunFrame();
			}
		}
	}

	private static string Label(XUiController _group, string _id)
	{
		return ((XUiV_Label)_group.GetChildById(_id).ViewComponent).Text;
	}

	private static List<string> PageNames(XUiController _group)
	{
		List<string> names = new List<string>();
		foreach (XUiController slot in _group.GetChildrenByType<XUiC_CreativeStack>(null))
		{
			XUiC_CreativeStack stack = (XUiC_CreativeStack)slot;
			ItemClass itemClass = stack.ItemStack.itemValue.ItemClass;
			// Empty slots have no item class and are left out.
			if (itemClass != null)
			{
				names.Add(itemClass.GetLocalizedItemName() + (stack.IsFavorite ? " *" : ""));
			}
		}
		return names;
	}
}
