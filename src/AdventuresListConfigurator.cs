/*
 * Passes list-item updates for an adventure button to the base configurator and holds the
 * adventure's MapDescription.
 */
using UnityEngine;

public class AdventuresListConfigurator : UIListItemConfigurator<UIAdventureButton>
{
    public MapDescription Adventure;

    public override void UpdateData(UIAdventureButton control, bool bForced)
    {
        base.UpdateData(control, bForced);
    }
}
