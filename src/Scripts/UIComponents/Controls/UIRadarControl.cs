/*
 * Passes left-mouse clicks and double clicks on the radar control to optional callbacks.
 */
using System;
using UnityEngine;

public class UIRadarControl : UIControl
{
    public Action onClickAction;
    public Action onDoubleClickAction;

    public override void onClick()
    {
        // Other keys are ignored, and unset callbacks are skipped.
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }
        if (onClickAction != null)
        {
            onClickAction();
        }
    }

    public override void onDoubleClick()
    {
        if (UICamera.currentKey != KeyCode.Mouse0)
        {
            return;
        }
        if (onDoubleClickAction != null)
        {
            onDoubleClickAction();
        }
    }
}
