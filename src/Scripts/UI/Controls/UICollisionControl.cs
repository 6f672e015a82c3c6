/*
 * A control whose click and depth are set from outside: left clicks run onClickAction, and Depth
 * reports ActualDepth instead of the base zero.
 */
using UnityEngine;

public class UICollisionControl : UIControl
{
	public BoxCollider2D Collision;
	public System.Action onClickAction;
	public int ActualDepth;

	public override int Depth
	{
		get
		{
			return ActualDepth;
		}
	}

	public override void onClick()
	{
		if (UICamera.currentKey != KeyCode.Mouse0)
		{
			return;
		}

		if (onClickAction != null)
		{
			onClickAction();
		}
	}
}
