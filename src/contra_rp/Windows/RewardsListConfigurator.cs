using UnityEngine;

/// <summary>
/// Class representing rewards list configurator
/// </summary>
public class RewardsListConfigurator : UIListItemConfigurator<UICustomButton>
{
    /// <summary>
    /// Current item
    /// </summary>
    public Item CurrentItem;

    /// <summary>
    /// Own instance of button click callback in order to not lose any external asigned callbacks
    /// </summary>
    public System.Action<UICustomButton> ButtonClickCallback;

    /// <summary>
    /// Update data
    /// </summary>
    /// <param name="control">Control</param>
    /// <param name="bForced">Was update forced</param>
    public override void UpdateData(UICustomButton control, bool bForced)
    {
        // Call base
        base.UpdateData(control, bForced);

        // Update data
        control.UserData = CurrentItem;
        // Icons load from the "Items" subfolder by item icon name. The label shows the item
        // amount.
        control.DynamicIconSubFolder = "Items";
        control.DynamicIcon = CurrentItem.IconName;
        control.Text = CurrentItem.Amount.ToString();
        // Each update overwrites the control's click action with ButtonClickCallback, which may be
        // null.
        control.onClickAction = ButtonClickCallback;
    }
}
