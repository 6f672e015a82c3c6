/*
 * Fills one inventory button in the laboratory list from an item: its checked state, its stored
 * item and, in artifact activation mode, the artifact's state text and remaining activation time.
 */
using System;
using UnityEngine;

public class LaboratoryListConfigurator : UIListItemConfigurator<UIInventoryButton>
{
	public Item CurrentItem;

	public LaboratoryWindow Owner;

	public override void UpdateData(UIInventoryButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

		// Temporary forced check - update of button's state with delegate removal
		// and addition back

		bool bChecked = CurrentItem != null && CurrentItem == Owner.CheckedButtonData;

		// The check handler is detached while IsChecked is synced, so syncing does not fire it,
		// then restored.
		if (control.IsChecked != bChecked)
		{
			var del = control.onCheckAction;
			control.onCheckAction = null;
			control.IsChecked     = bChecked;
			control.onCheckAction = del;
		}

		if (bForced)
		{
			control.ForcedUpdate = true;
		}

		control.CurrentItem = CurrentItem;
		control.UserData    = CurrentItem;

		// Set UIInventoryButton data
		
		control.ActionButton.Visible = Owner.Mode == LaboratoryWindow.Modes.ARTIFACT_ACTIVATION;
		control.ActionButton.IsClickable = false;

		// In this mode the item is treated as an artifact; an artifact being activated shows its
		// remaining time as hours:minutes:seconds, each part formatted by UI.ConvertTime.
		if (Owner.Mode == LaboratoryWindow.Modes.ARTIFACT_ACTIVATION)
		{
			ArtifactItem item = CurrentItem as ArtifactItem;

			switch (item.State)
			{
			case ArtifactItem.States.BEING_ACTIVATED:
				control.ActionButton.Text = Locale.Instance.Get ("UI/Laboratory/ArtifactStates/BeingActivated");
				TimeSpan remainedTime = item.ActivationTime - Shared.ServerTime.S.DateTime;
				control.AmountLabel.text = UI.ConvertTime(remainedTime.Hours) + ":" + UI.ConvertTime(remainedTime.Minutes) + ":" + UI.ConvertTime(remainedTime.Seconds);
				break;
			
			case ArtifactItem.States.INACTIVE:
				control.ActionButton.Text = Locale.Instance.Get ("UI/Laboratory/ArtifactStates/Inactive");
				break;
			}
		}
	}
}
