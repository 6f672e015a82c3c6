/*
 * Fills one name/value row of a statistics list and aligns long values to the right.
 */
using UnityEngine;

public class StatisticsListConfigurator : UIListItemConfigurator<UICharacteristic> 
{
    public string Title = null;
    public string Value = null;

	public override void UpdateData(UICharacteristic control, bool bForced)
	{
		base.UpdateData(control, bForced);

        // Values longer than three characters, such as "1250", are right-pivoted at x 194. Shorter
        // values, such as "99", are centered at the control's default position. Value must not be
        // null.
        bool isLongValue = Value.Length > 3;
        control.ValueLabel.pivot = isLongValue ? UIWidget.Pivot.Right : UIWidget.Pivot.Center;
        UI.RepositionX(control.ValueLabel, isLongValue ? 194f : control.DefaultValueLabelXPosition, true);
        control.NameLabel.text = Title;
        control.ValueLabel.text = Value;
    }
}
