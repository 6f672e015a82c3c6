/*
 * Shows a label with an optional icon, background sprite and overlay sprite, all drawn at half
 * alpha. SetDynamicIcon picks the sprites and the icon, then lays out the icon and label side by
 * side, or centres the label when there is no icon.
 */
using UnityEngine;

public class UIPopupLabel : CachedMonoBehaviour
{
	public enum IconAlignTypes
	{
		LEFT,
		RIGHT
	}

	public UITexture	DynamicIcon;
	public UISprite		BackgroundIcon;
	public UISprite		OverlayIcon;
	public UILabel		Label;
	public float		IconOffset = 10.0f;

	/// <summary>
	/// Only the icon and label are toggled; the background and overlay keep the visibility set in
	/// SetDynamicIcon.
	/// </summary>
	public bool			Visible 
	{ 
		get { return DynamicIcon.Visible; }
		set 
		{ 
			DynamicIcon.Visible		= value;
			Label.Visible			= value;
		} 
	}

	public void SetDynamicIcon(string iconFolder, string iconName, string backgroundSpriteName, string overlaySpriteName, IconAlignTypes alignType)
	{
		BackgroundIcon.Visible		= backgroundSpriteName.Length > 0;
		OverlayIcon.Visible			= overlaySpriteName.Length > 0;

		if (BackgroundIcon.Visible) BackgroundIcon.spriteName	= backgroundSpriteName;
		if (OverlayIcon.Visible) OverlayIcon.spriteName		= overlaySpriteName;

		if (iconName.Length > 0)
		{
			Label.pivot				= UIWidget.Pivot.Left;
			UI.LoadDynamicTexture(DynamicIcon, "/" + iconFolder + "/" + iconName);
			if (DynamicIcon.Visible)
			{
				// Layout runs only if the icon is visible after loading.
				align(alignType);
			}
		}
		else
		{
			Label.pivot				= UIWidget.Pivot.Center;
			UI.RepositionX(Label, 0, true);
			DynamicIcon.Visible		= false;
		}
	}

	private void align(IconAlignTypes alignType)
	{
		// Left example: label width 100, IconOffset 10 and icon width 40 give a total of 150 and
		// half the icon width is 20. The icon goes to -55 and the left-pivoted label to -25, so
		// the pair spans -75 to 75.
		float labelWidth			= Label.printedSize.x;
		float totalWidth			= labelWidth + IconOffset + DynamicIcon.width;
		float offsetMul				= DynamicIcon.width * 0.5f;
		switch (alignType)
		{
			case IconAlignTypes.LEFT :
				UI.RepositionX(DynamicIcon, -totalWidth * 0.5f + offsetMul, true);
				UI.RepositionX(Label, DynamicIcon.cachedTransform.localPosition.x + IconOffset + offsetMul, true);
				break;

			case IconAlignTypes.RIGHT :
				UI.RepositionX(DynamicIcon, totalWidth * 0.5f + offsetMul, true); 
				UI.RepositionX(Label, DynamicIcon.cachedTransform.localPosition.x - IconOffset - offsetMul, true);
				break;
		}

		// The background and overlay are centred on the icon.
		if (BackgroundIcon.Visible) UI.RepositionX(BackgroundIcon, DynamicIcon.cachedTransform.localPosition.x, true);
		if (OverlayIcon.Visible) UI.RepositionX(OverlayIcon, DynamicIcon.cachedTransform.localPosition.x, true);
	}

	private void Awake()
	{
		DynamicIcon.alpha		= 0.5f;
		BackgroundIcon.alpha	= 0.5f;
		OverlayIcon.alpha		= 0.5f;
		Label.alpha				= 0.5f;
	}

	private void OnDestroy()
	{
		UITexturesManager.Unload(DynamicIcon);
	}
}
