// Stands in for NGUI: UIScrollBar, a scroll bar that keeps its values and draws nothing.
using System;
using UnityEngine;

public class UIScrollBar : UIProgressBar
{
	// The game's additions: the bar's two widgets, whether it takes presses, and a callback for them.
	public UIWidget Background;
	public UIWidget Foreground;
	public bool AllowCollision = true;
	public Action<bool> onPressedAction;

	[SerializeField] float mBarSize = 1f;
	[SerializeField] float mAlpha = 1f;

	public Transform cachedTransform => transform;

	public float barSize
	{
		get => mBarSize;
		set => mBarSize = Mathf.Clamp01(value);
	}

	// The alpha of both widgets.
	public float alpha
	{
		get => mAlpha;
		set
		{
			mAlpha = Mathf.Clamp01(value);
			if (Background != null) Background.alpha = mAlpha;
			if (Foreground != null) Foreground.alpha = mAlpha;
		}
	}

	// Called by UICamera when the bar is pressed or released.
	internal void OnPress(bool pressed)
	{
		if (AllowCollision && onPressedAction != null) onPressedAction(pressed);
	}
}
