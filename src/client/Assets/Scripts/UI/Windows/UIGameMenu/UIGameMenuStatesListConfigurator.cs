/*
 * Keeps a menu state button in step with the game menu's selection. A row counts as checked only
 * when the menu's CurrentState and CurrentStateID both match this row's State and LinkedID, and a
 * checked row becomes the menu's CheckedStateButton.
 */
using System;
using UnityEngine;

public class UIGameMenuStatesListConfigurator : UIListItemConfigurator<UIMenuStateButton>
{
  public bool IsAllowed;
  public UIGameMenu.States State;
  /// <summary>
  /// Defaults to -1, so a row left at the default is checked only while CurrentStateID also holds
  /// -1.
  /// </summary>
  public int LinkedID = -1;
  public string Title = string.Empty;

  public override void UpdateData(UIMenuStateButton control, bool bForced)
  {
    base.UpdateData(control, bForced);
    Boolean isChecked = UIGameMenu.Instance.CurrentState == State && UIGameMenu.Instance.CurrentStateID == LinkedID;
    if (control.IsChecked != isChecked)
    {
      // Saved so it can be put back once IsChecked has changed without it.
      Action<UICheckButton> action = control.onCheckAction;

      // Clear callbacks to avoid infinity loop
      control.onCheckAction = null;

      control.IsDisabled = false;
      control.IsChecked = isChecked;

      control.onCheckAction = action;
    }
    if (isChecked && UIGameMenu.Instance.CheckedStateButton != control)
    {
      UIGameMenu.Instance.CheckedStateButton = control;
    }
    // A state that is not allowed still gets its button but shows phase 1 (FORBIDDEN) instead of 0
    // (DEFAULT).
    control.Phase = this.IsAllowed ? (Int32)StateButtonPhases.DEFAULT : (Int32)StateButtonPhases.FORBIDDEN;
    control.Text = this.Title;
    control.State = this.State;
    control.LinkedID = this.LinkedID;
    //Hide state description label
    UILabel label = control.GetLabel((Int32)UIMenuStateButton.LabelsEnum.SUB_LABEL);
    if (label != null)
    {
      label.Visible = false;
    }
  }

  private enum StateButtonPhases
  {
    DEFAULT = 0,
    FORBIDDEN = 1,
  }
}
