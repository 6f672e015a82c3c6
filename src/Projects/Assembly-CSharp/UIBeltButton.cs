using UnityEngine;

public class UIBeltButton : UICustomButton
{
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
