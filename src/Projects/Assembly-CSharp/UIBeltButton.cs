/*
 * A belt slot button whose progress bar follows its visibility, with dynamic icons loaded from the
 * "Items" subfolder. The Cooldown sprite phase equals OverlaySpriteIndex.
 */
using UnityEngine;

public class UIBeltButton : UICustomButton
{
    public enum Phases { Item, Slot }
    public enum SpritePhases { Cooldown = OverlaySpriteIndex }

    public UICustomProgressBar ProgressBar;
    public Item CurrentItem;

    public override bool Visible
    {
        set
        {
            ProgressBar.Visible = value;
            base.Visible = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        DynamicIconSubFolder = "Items";
    }
}
