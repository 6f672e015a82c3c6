using System;
using UnityEngine;

/// <summary>
/// Container for additional logic.
/// </summary>
public class UIInteracitveArea : UIControl
{
	public int ActualDepth;

	public Action OnClickAction;
	public Action<bool> OnPressAction;

	/// <summary>
	/// Gets the absolute depth.
	/// Manually assigned by an integer so it never moves.
	/// </summary>
	public override int Depth
	{
		// Returns the depth set in ActualDepth, regardless of hierarchy position.
		get
		{
			return this.ActualDepth;
		}
	}

	/// <summary>
	/// Click event, sent when the collider is pressed.
	/// </summary>
	/// <param name="bPressed">state.</param>
	public override void onPress(bool bPressed)
	{
		// Only left-button input is forwarded. Both actions are optional and are skipped when
		// unset.
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}

		if (OnPressAction != null)
		{
			OnPressAction(bPressed);
		}
	}

	/// <summary>
	/// Click event, sent when the collider is clicked.
	/// </summary>
	public override void onClick()
	{
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}

		if (OnClickAction != null)
		{
			OnClickAction();
		}
	}
}
