/*
 * Fills an inventory button for one row of a weapon info list. It syncs the button's checked state
 * to whether this row's first modifier is the owner's checked item, then hands the button the
 * modifier stack and the owner's action-button callback.
 */
using System;

public class WeaponInfoModifiersListConfigurator : UIListItemConfigurator<UIInventoryButton>
{
    public WeaponInfoWindow Owner;
    public BetterList <WeaponModifierItem> ModificatorsStack = new BetterList<WeaponModifierItem>();

    public override void UpdateData(UIInventoryButton control, bool bForced)
    {
        base.UpdateData(control, bForced);

        bool    isChecked = ModificatorsStack != null && (object)ModificatorsStack[0] == Owner.CheckedButtonData;
         if(control.IsChecked != isChecked)
         {
             // The check callback is detached while IsChecked changes, so this data-driven change
             // does not reach it, and it is then restored.
             Action<UICheckButton> action = control.onCheckAction;
             control.onCheckAction = null;
             control.IsChecked = isChecked;
             control.onCheckAction = action;
         }
        if(bForced == true)
        {
            control.ForcedUpdate = true;
        }

        control.ActionButtonClickCallback = Owner.OnItemActionButtonClick;
        control.ModificatorsStack = ModificatorsStack;
        
        // The same stack is also stored as the button's UserData.
        control.UserData = ModificatorsStack;
    }
}
