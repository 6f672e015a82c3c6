/*
 * Holds the data for one craft shortcut and copies it onto the button when the list binds it:
 * special shortcuts get their type, craft time and item, and ordinary ones get their recipe and
 * item with a zero third argument.
 */
using UnityEngine;

public class CraftShorcutConfigurator : UIListItemConfigurator<UICraftShortcutButton>
{
    public InteractionWindow Owner;

    public Item CraftItem;
    public RecipeData Recipe;

    public UICraftShortcutButton.SpecialTypes SpecialType;
    public float CraftTime;

    public override void UpdateData(UICraftShortcutButton control, bool bForced)
    {
        base.UpdateData(control, bForced);

        control.AlternativeOwner = Owner;

        if (SpecialType != UICraftShortcutButton.SpecialTypes.NONE)
        {
            control.SetCustomData(SpecialType, CraftTime, CraftItem, null);
        }
        else
        {
            control.SetData(Recipe, CraftItem, 0f);
        }
    }
}
