using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The creative menu, opened through the player UI built from Data/Config/XUi/windows.xml.
public class CreativeTests : IDisposable
{
	private readonly GameManager gameManager;

	private readonly EntityPlayerLocal player;

	private readonly LocalPlayerUI playerUI;

	private XUiController group;

	public CreativeTests()
	{
		// GamePrefs and GameStats are static, and tests change the creative and game-mode values,
		// so every constructor sets them back to these defaults.
		TestEnvironment.UseRepoData();
		ThreadManager.RunCoroutineSync(WorldStaticData.LoadAllXmlsCo());
		GamePrefs.Set(EnumGamePrefs.CreativeMenuEnabled, true);
		GamePrefs.Set(EnumGamePrefs.GameMode, "");
		GameStats.Set(EnumGameStats.IsCreativeMenuEnabled, false);
		gameManager = new GameObject("GameManager").AddComponent<GameManager>();
		gameManager.World = new World();
		player = new GameObject("Player").AddComponent<EntityPlayerLocal>();
		// One favourite is a block id and one is an item id offset by Block.ItemsStartHere. The
		// expected pages mark them as woodBlock* and gunPistol*.
		player.favoriteCreativeStacks.Add(4);
		player.favoriteCreativeStacks.Add((ushort)(Block.ItemsStartHere + 5));
		playerUI = new GameObject("LocalPlayerUI").AddComponent<LocalPlayerUI>();
		playerUI.entityPlayer = player;
		// The frame lets the new components start before any test opens a window.
		EngineLoop.RunFrame();
	}

	public void Dispose()
	{
		// DestroyImmediate removes the objects without waiting for another frame, so the next
		// test's constructor starts with none of them.
		UnityEngine.Object.DestroyImmediate(playerUI.gameObject);
		UnityEngine.Object.DestroyImmediate(player.gameObject);
		UnityEngine.Object.DestroyImmediate(gameManager.gameObject);
	}

	private void Open()
	{
		playerUI.windowManager.Open("creative", true);
		// The opened window needs a frame to fill its slots before the group is looked up and
		// read.
		EngineLoop.RunFrame();
		group = playerUI.xui.FindWindowGroupByName("creative");
	}

	private void Press(string _id)
	{
		group.GetChildById(_id).Pressed(-1);
		EngineLoop.RunFrame();
	}

	private void Search(string _text)
	{
		((XUiC_TextInput)group.GetChildById("searchInput")).Text = _text;
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// Throws when the name is not listed, so a missing category fails the test instead of silently
	/// pressing nothing.
	/// </summary>
	private void PressCategory(string _list, string _category)
	{
		foreach (XUiController entry in group.GetChildById(_list).GetChildrenByType<XUiC_CategoryEntry>(null))
		{
			if (((XUiC_CategoryEntry)entry).CategoryName == _category)
			{
				entry.Pressed(-1);
				EngineLoop.RunFrame();
				return;
			}
		}
		throw new Exception("no category " + _category);
	}

	private string Label(string _id)
	{
		return ((XUiV_Label)group.GetChildById(_id).ViewComponent).Text;
	}

	private XUiC_CreativeStack[] Slots()
	{
		return Array.ConvertAll(group.GetChildrenByType<XUiC_CreativeStack>(null), _c => (XUiC_CreativeStack)_c);
	}

	// The names on the page shown, a favourite marked with "*"; blank slots are left out.
	private string Page()
	{
		List<string> names = new List<string>();
		foreach (XUiC_CreativeStack slot in Slots())
		{
			// Blank slots hold an item type of 0 with no class, as checked for the last slot of
			// page 3.
			if (slot.ItemStack.itemValue.ItemClass != null)
			{
				names.Add(slot.ItemStack.itemValue.ItemClass.Name + (slot.IsFavorite ? "*" : ""));
			}
		}
		return string.Join(",", names);
	}

	private string[] Categories(string _list)
	{
		List<string> names = new List<string>();
		foreach (XUiController entry in group.GetChildById(_list).GetChildrenByType<XUiC_CategoryEntry>(null))
		{
			// Entries with no name are unused slots and are not reported.
			if (((XUiC_CategoryEntry)entry).CategoryName != "")
			{
				names.Add(((XUiC_CategoryEntry)entry).CategoryName);
			}
		}
		return names.ToArray();
	}

	[Fact]
	public void OpeningShowsTheFirstPageOfThePlayersItemsAndBlocksAndClosingClosesTheTabs()
	{
		Open();
		Assert.True(playerUI.windowManager.IsWindowOpen("windowpaging"));
		Assert.Equal("creative", playerUI.xui.GetChildByType<XUiC_WindowSelector>().Selected);
		Assert.Equal("All", Label("windowName"));
		// The 21 results fill 3 pages of 8 slots: 8 + 8 + 5.
		Assert.Equal("21 Results", Label("resultCount"));
		Assert.Equal("1", Label("pageNumber"));
		Assert.Equal("terrStone,terrDirt,terrSand,woodBlock*,woodFrame,cobblestoneBlock,concreteBlock,steelBlock", Page());
		Assert.Contains(XUiC_GamepadCalloutWindow.CalloutType.MenuPaging, playerUI.xui.calloutWindow.enabledTypes);
		Assert.Contains(XUiC_GamepadCalloutWindow.CalloutType.MenuCategory, playerUI.xui.calloutWindow.enabledTypes);

		playerUI.windowManager.Close("creative");
		Assert.False(playerUI.windowManager.IsWindowOpen("creative"));
		Assert.False(playerUI.windowManager.IsWindowOpen("windowpaging"));
		Assert.Empty(playerUI.xui.calloutWindow.enabledTypes);
	}

	[Fact]
	public void CreativeModesDecideWhatIsListedAndTestOrNoneNeverAre()
	{
		GamePrefs.Set(EnumGamePrefs.GameMode, "GameModeEditWorld");
		Open();
		// In this mode only 7 entries are listed, and the volume blocks are among them. A plain
		// terrain block such as terrSand is not.
		Assert.Equal("7 Results", Label("resultCount"));
		Search("Volume");
		Assert.Equal("sleeperVolume,lightVolume", Page());
		Search("terrStone");
		Assert.Equal("terrStone", Page());
		Search("Sand");
		Assert.Equal("", Page());

		playerUI.windowManager.Close("creative");
		GamePrefs.Set(EnumGamePrefs.GameMode, "");
		Open();
		Search("");
		// The dev blocks add 3 to the 21. Blocks named test or airFull stay hidden even then.
		Press("devblocks");
		Assert.Equal("24 Results", Label("resultCount"));
		Assert.True(((XUiV_Button)group.GetChildById("devblocks").ViewComponent).Selected);
		Search("test");
		Assert.Equal("", Page());
		Search("airFull");
		Assert.Equal("", Page());
	}

	[Fact]
	public void SearchMatchesInternalOrLocalizedNameIgnoringCaseOrTheExactId()
	{
		Open();
		Search("WOOD");
		Assert.Equal("6 Results", Label("resultCount"));
		Search("chicken");
		Assert.Equal("foodCanSoup", Page());
		// The padded text is matched on its trimmed id, so block 5 and item ItemsStartHere + 5
		// both match.
		Search(" 5 ");
		Assert.Equal("woodFrame,gunPistol*", Page());
		Search("no such thing");
		Assert.Equal("0 Results", Label("resultCount"));
		Assert.Equal("", Page());
		Assert.Equal("1", Label("pageNumber"));
		// With no results the page stays at 1 and cannot advance.
		Press("pageUp");
		Assert.Equal("1", Label("pageNumber"));
	}

	[Fact]
	public void FilterButtonsCategoriesAndFavouritesNarrowTheList()
	{
		Open();
		Search("o");
		Press("items");
		Assert.Equal("All Items", Label("windowName"));
		Assert.Equal(new[] { "Resources", "Tools", "Weapons", "Ammo", "Food", "Medical" }, Categories("categories"));
		PressCategory("categories", "Weapons");
		Assert.Equal("Items | Weapons", Label("windowName"));
		Assert.Equal("meleeToolWoodClub,gunPistol*,ammo9mmBullet", Page());
		Press("favorites");
		Assert.Equal("gunPistol*", Page());
		Press("favorites");

		Press("blocks");
		Assert.Equal("All Blocks", Label("windowName"));
		Assert.Equal(new[] { "MC_terrain", "MC_building", "MC_furniture", "MC_helpers" }, Categories("categories"));
		Assert.Empty(Categories("subCategories"));
		PressCategory("categories", "MC_building");
		Assert.Equal(new[] { "SC_wood", "SC_stone", "SC_concrete", "SC_metal" }, Categories("subCategories"));
		Assert.Equal("woodBlock*,woodFrame,cobblestoneBlock,concreteBlock,steelBlock", Page());
		PressCategory("subCategories", "SC_stone");
		Assert.Equal("Blocks | Building | Stone", Label("windowName"));
		Assert.Equal("cobblestoneBlock", Page());
		// Pressing the selected category again clears it, back to all blocks.
		PressCategory("categories", "MC_building");
		Assert.Equal("All Blocks", Label("windowName"));
		Assert.Equal("9 Results", Label("resultCount"));

		Press("all");
		Assert.Empty(Categories("categories"));
		Assert.Equal("18 Results", Label("resultCount"));
	}

	[Fact]
	public void PageButtonsScrollAndGamepadMoveThroughThePagesWithinBounds()
	{
		Open();
		// Paging down from page 1, or up past page 3, stays within bounds.
		Press("pageDown");
		Assert.Equal("1", Label("pageNumber"));
		Press("pageUp");
		Press("pageUp");
		Press("pageUp");
		Assert.Equal("3", Label("pageNumber"));
		Assert.Equal("gunPistol*,ammo9mmBullet,foodCanSoup,drinkJarRiverWater,medicalBandage", Page());
		XUiC_CreativeStack last = Slots()[7];
		Assert.Equal(0, last.ItemStack.itemValue.type);
		Assert.False(last.IsFavorite);

		// A positive scroll turns back one page and a negative one turns forward.
		Slots()[0].Scrolled(1f);
		EngineLoop.RunFrame();
		Assert.Equal("2", Label("pageNumber"));
		Assert.Equal("woodDoor,woodChair,bedroll,resourceWood,resourceStone,resourceIron,meleeToolStoneAxe,meleeToolWoodClub", Page());
		group.GetChildById("pageNumber").Scrolled(-1f);
		EngineLoop.RunFrame();
		Assert.Equal("3", Label("pageNumber"));

		PlayerActionsGUI actions = playerUI.playerInput.GUIActions;
		actions.RightStickLeft.Set(true);
		EngineLoop.RunFrame();
		// The stick is released after one frame, and the next frame must not turn the page again.
		actions.RightStickLeft.Set(false);
		Assert.Equal("2", Label("pageNumber"));
		EngineLoop.RunFrame();
		Assert.Equal("2", Label("pageNumber"));

		// A new search restarts at page 1. Its 6 results fit on one page, so the paging callout is
		// dropped.
		Search("wood");
		Assert.Equal("1", Label("pageNumber"));
		Assert.DoesNotContain(XUiC_GamepadCalloutWindow.CalloutType.MenuPaging, playerUI.xui.calloutWindow.enabledTypes);
	}

	[Fact]
	public void GamepadTriggersSwitchFiltersOnlyWhileTheSearchFieldIsNotFocused()
	{
		Open();
		PlayerActionsGUI actions = playerUI.playerInput.GUIActions;
		// Opening focuses the search field, and while it has focus the triggers leave the filter
		// alone.
		Tap(actions.PageUp);
		Assert.Equal("All", Label("windowName"));

		((XUiC_TextInput)group.GetChildById("searchInput")).SetSelected(false);
		Tap(actions.PageUp);
		Assert.Equal("All Items", Label("windowName"));
		Tap(actions.PageDown);
		Assert.Equal("All Blocks", Label("windowName"));
	}

	// Pressed for a frame, released the next, then still released.
	private static void Tap(InControl.PlayerAction _action)
	{
		_action.Set(true);
		EngineLoop.RunFrame();
		_action.Set(false);
		EngineLoop.RunFrame();
		_action.Set(false);
	}

	[Fact]
	public void HoveringTheTogglesShowsTheirToolTips()
	{
		Open();
		group.GetChildById("devblocks").Hovered(true);
		Assert.Equal("Show development blocks", playerUI.xui.currentToolTip.ToolTip);
		group.GetChildById("devblocks").Hovered(false);
		Assert.Equal("", playerUI.xui.currentToolTip.ToolTip);
		group.GetChildById("simplepickup").Hovered(true);
		Assert.Equal("Simple pick up", playerUI.xui.currentToolTip.ToolTip);
		Press("simplepickup");
		Assert.All(Slots(), _s => Assert.True(_s.SimpleClick));
	}

	[Fact]
	public void DisabledCreativeMenuClosesEverythingRightAfterOpening()
	{
		GamePrefs.Set(EnumGamePrefs.CreativeMenuEnabled, false);
		Open();
		Assert.False(playerUI.windowManager.IsWindowOpen("creative"));

		GameStats.Set(EnumGameStats.IsCreativeMenuEnabled, true);
		Open();
		Assert.True(playerUI.windowManager.IsWindowOpen("creative"));
	}
}
