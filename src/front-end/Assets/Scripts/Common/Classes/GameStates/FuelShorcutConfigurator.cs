/*
 * Holds one button's settings for a list and copies them onto the bound button, with the icon name
 * looked up in the Items subfolder; Phase defaults to -1 and IsClickable to true.
 */
using System;

using UnityEngine;

public class FuelShorcutConfigurator : UIListItemConfigurator<UICustomButton>
{
    public object UserData;
    public int Phase = -1;
    public bool IsClickable = true;

    public string IconName = String.Empty;
    public string Text = String.Empty;
    public string OverlayText = String.Empty;

    public override void UpdateData(UICustomButton control, bool bForced)
    {
        base.UpdateData(control, bForced);

        control.DynamicIconSubFolder = "Items";
        control.Phase = Phase;
        control.IsClickable = IsClickable;
        control.DynamicIcon = IconName;
        control.Text = Text;
        control.OverlayText = OverlayText;
        control.UserData = UserData;
    }
}
