/*
 * Shows one page of a caller-supplied ItemStack array across a fixed set of creative slot
 * controllers found at Init. SetSlots stores the array and wires each slot to the item info
 * window. Setting Page only marks the grid dirty. The next visible Update copies that page's
 * window of stacks into the slots, flags favorites from the player's favorite set and blanks any
 * slots past the end of the array. UpdateBackend and SetStacks are overridden to do nothing, so
 * slot changes are not written anywhere through them.
 */
using System;

public class XUiC_CreativeStackGrid : XUiC_ItemStackGrid
{
    /// <summary>
    /// Number of slot controllers found at Init, which is also the page size used by Update.
    /// </summary>
    public int Length { get; private set; }

    public int Page
    {
        get
        {
            return this.page;
        }
        set
        {
            this.page = value;
            // Only sets the flag; the slots are refilled on the next Update that runs while the
            // grid is visible.
            this.isDirty = true;
        }
    }

    public override void Init()
    {
        base.Init();
        this.itemControllers = base.GetChildrenByType<XUiC_CreativeStack>(null);
        this.Length = this.itemControllers.Length;
        // This is the base class's IsDirty property, not the private isDirty field that drives the
        // slot refresh in Update.
        this.IsDirty = false;
    }

    public override ItemStack[] GetSlots()
    {
        // Returns the whole array last passed to SetSlots, not just the visible page, and null
        // before the first SetSlots.
        return this.items;
    }

    protected override void UpdateBackend(ItemStack[] stackList)
    {
    }

    protected override void SetStacks(ItemStack[] stackList)
    {
    }

    public void SetSlots(ItemStack[] stackList)
    {
        // A null array is ignored, so the previously shown items stay in place.
        if (stackList == null)
        {
            return;
        }
        // The array is kept by reference, and its contents are read again whenever Update
        // refreshes.
        this.items = stackList;
        this.isDirty = true;
        XUiC_ItemInfoWindow infoWindow = this.xui.GetChildByType<XUiC_ItemInfoWindow>();
        for (int i = 0; i < this.Length; i++)
        {
            XUiC_CreativeStack xuiC_CreativeStack = (XUiC_CreativeStack)this.itemControllers[i];
            xuiC_CreativeStack.InfoWindow = infoWindow;
            xuiC_CreativeStack.StackLocation = XUiC_ItemStack.StackLocationTypes.Creative;
            this.itemControllers[i].ViewComponent.IsVisible = true;
        }
    }

    /// <summary>
    /// There is no range check, so i must lie in 0..Length-1.
    /// </summary>
    public void SetItemInSlot(int i, ItemStack stack)
    {
        ((XUiC_ItemStack)this.itemControllers[i]).ItemStack = stack;
    }

    public override void OnOpen()
    {
        base.OnOpen();
    }

    public override void OnClose()
    {
        base.OnClose();
    }

    public override void Update(float _dt)
    {
        // While hidden, or before a world exists, the early returns also skip base.Update, so the
        // dirty refresh waits until the grid is shown again.
        if (!this.ViewComponent.IsVisible)
        {
            return;
        }
        if (GameManager.Instance == null || GameManager.Instance.World == null)
        {
            return;
        }
        if (this.isDirty && this.xui.PlayerInventory != null)
        {
            for (int i = 0; i < this.Length; i++)
            {
                // Maps a slot to a global index: with 40 slots on page 2, slot 0 shows items[80]
                // and slot 39 shows items[119].
                int itemIndex = i + this.Length * this.page;
                XUiC_CreativeStack xuiC_CreativeStack = (XUiC_CreativeStack)this.itemControllers[i];
                if (xuiC_CreativeStack != null)
                {
                    if (itemIndex < this.items.Length)
                    {
                        xuiC_CreativeStack.ItemStack = this.items[itemIndex];
                        // Favorites are keyed by the item type cast to ushort, the same key
                        // GetAllItems and GetAllBlocks test.
                        ushort key = (ushort)this.items[itemIndex].itemValue.type;
                        xuiC_CreativeStack.IsFavorite = this.xui.playerUI.entityPlayer.favoriteCreativeStacks.Contains(key);
                    }
                    else
                    {
                        // Slots past the end of the array on the last page get an empty stack and
                        // are deselected, so no selection is left on a blank slot.
                        xuiC_CreativeStack.ItemStack = ItemStack.Empty.Clone();
                        xuiC_CreativeStack.IsFavorite = false;
                        if (xuiC_CreativeStack.Selected)
                        {
                            xuiC_CreativeStack.Selected = false;
                        }
                    }
                }
            }
            // The paging callout is enabled only when the items overflow one page, for example 41
            // items with 40 slots.
            this.xui.calloutWindow.SetCalloutsEnabled(XUiC_GamepadCalloutWindow.CalloutType.MenuPaging, this.Length < this.items.Length);
            this.isDirty = false;
        }
        base.Update(_dt);
    }

    private int page;

    private bool isDirty;
}
