/*
 * Fills one inventory list button from the items in ItemsStack, using the owning InventoryWindow
 * for the current selection and the action callback. UpdateData checks the button when the stack's
 * first item matches the window's selection. It shows the equipped phase when any stacked item is
 * equipped. It sets the action button's label, visibility and clickability by item type and
 * warehouse mode.
 */
using System;
using UnityEngine;

public class InventoryListConfigurator : UIListItemConfigurator<UIInventoryButton>
{
    private enum InventoryButtonPhases
    {
        DEFAULT,
        EQUIPPED_ITEM
    }

    public bool WarehouseMode;

    public bool IsWarehouseItem;

    public InventoryWindow Owner;

    public BetterList<Item> ItemsStack = new BetterList<Item>();

    public override void UpdateData(UIInventoryButton control, bool bForced)
    {
        base.UpdateData(control, bForced);
        Item item = null;
        int b = -1;
        // b stays -1 when nothing is selected or the selection is not an Item.
        if (Owner.CheckedButtonData != null && Owner.CheckedButtonData is Item)
        {
            item = (Item)Owner.CheckedButtonData;
            b = item.ID;
        }

        // Non-stackable items match the selection by reference; stackable ones match by ID. The
        // warehouse flag must also agree with the window's, so the same item is not checked in
        // both lists.
        bool flag = ItemsStack.size > 0 && IsWarehouseItem == Owner.IsSelectedItemIsInWarehouse &&
            ((InventoryWindow.IsItemNonStackable(ItemsStack.buffer[0]) && ItemsStack.buffer[0] == item) ||
            (!InventoryWindow.IsItemNonStackable(ItemsStack.buffer[0]) && ItemsStack.buffer[0].ID == b));
        if (control.IsChecked != flag)
        {
            // onCheckAction is detached while IsChecked changes, so this refresh does not fire the
            // check callback; it is restored afterwards.
            Action<UICheckButton> onCheckAction = control.onCheckAction;
            control.onCheckAction = null;
            control.IsChecked = flag;
            control.onCheckAction = onCheckAction;
        }
        if (flag && Owner.CheckedButton != control)
        {
            Owner.CheckedButton = control;
        }
        if (bForced)
        {
            control.ForcedUpdate = true;
        }

        Item item2 = ((ItemsStack.size <= 0) ? null : ItemsStack.buffer[0]);
        bool flag2 = false;
        int index = 0;
        // Warehouse items never show the equipped phase.
        if (!IsWarehouseItem)
        {
            for (int i = 0; i < ItemsStack.size; i++)
            {
                Item item3 = ItemsStack.buffer[i];
                if (GameClient.player.InventorySlots.IsItemEquipped(item3, out index))
                {
                    flag2 = true;
                    break;
                }
            }
        }
        control.Phase = (int)((!flag2) ? InventoryButtonPhases.DEFAULT : InventoryButtonPhases.EQUIPPED_ITEM);
        control.ActionButtonClickCallback = Owner.OnItemActionButtonClick;
        control.WarehouseMode = WarehouseMode;
        control.IsWarehouseItem = IsWarehouseItem;
        control.ItemsStack = ItemsStack;
        control.UserData = item2;
        // item2 is null for an empty stack, so the stack must hold at least one item here.
        if (item2.Type == Item.Types.ARTIFACT)
        {
            ArtifactItem artifactItem = (ArtifactItem)(object)item2;
            if (artifactItem.State == ArtifactItem.States.INACTIVE)
            {
                control.ActionButton.Text = Locale.Instance.Get("UI/Laboratory/ArtifactStates/Inactive");
            }

            control.ActionButton.IsClickable = artifactItem.State != ArtifactItem.States.INACTIVE;
        }
        else
        {
            // VIP items keep whatever clickability the button already had.
            if (item2.Type != Item.Types.VIP)
            {
                control.ActionButton.IsClickable = true;
            }
        }
        if (WarehouseMode)
        {
            control.ActionButton.Text = Locale.Instance.Get(IsWarehouseItem
                ? "UI/Warehouse/MoveItemToInventory"
                : "UI/Warehouse/MoveItemToWarehouse");
            control.ActionButton.Visible = true;
            control.ActionButton.IsClickable = true;
            // In warehouse mode, VIP items have no move button.
            if (item2.Type == Item.Types.VIP)
            {
                control.ActionButton.Visible = false;
            }
        }

    }
}
