/*
 * Shows a help window that opens on a menu with one button per HelpManager section. Choosing a
 * section hides the menu and shows that section's title, description and texture; the return
 * button goes back to the menu. IsInMenu switches the controls between these two states. The
 * section texture is loaded on demand and unloaded when the window is destroyed, and Close passes
 * the static OnClosed callback to UIWindowsManager.
 */
using UnityEngine;

using System.Collections.Generic;

public class HelpWindow : UIWindow
{
	public UIControlsGroup MenuButtonsGroup;
	public UICustomButton CloseButton;
	public UICustomButton ReturnToMenuButton;
	public UILabel HeaderLabel;
	public UILabel SectionDescriptionLabel;
	public UILabel UserIDLabel;
	public UILabel BuildVersionLabel;
	public UITexture HelpTexture;
	public GameObject MenuButtonPrefab;

	private List<UICustomButton> menuButtonsList = new List<UICustomButton>();
	private BoxCollider2D BoxCollision;

	public static System.Action OnClosed = null;

	/// <summary>
	/// Setter only. True shows the menu buttons, the user ID and build labels, and the menu header;
	/// false shows the return button, the texture and the description. The section header is set by
	/// onMenuButtonClick, not here.
	/// </summary>
	private bool IsInMenu
	{
		set
		{
			for (int i = 0; i < menuButtonsList.Count; ++i)
			{
				menuButtonsList[i].Visible = value;
			}
			
			ReturnToMenuButton.Visible = !value;
			HelpTexture.Visible = !value;
			SectionDescriptionLabel.Visible = !value;
			UserIDLabel.Visible = value;
			BuildVersionLabel.Visible = value;

			if (value)
			{
				HeaderLabel.text = Locale.Instance.Get("UI/Help/Header") + " - " + Locale.Instance.Get("UI/Help/Menu");
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		
		BuildVersionLabel.text = string.Empty;
		UserIDLabel.text = string.Empty;

		for (int i = 0; i < HelpManager.S.HelpSections.Count; ++i)
		{
			HelpSectionData sectionData = HelpManager.S.HelpSections[i];
			
			UICustomButton button = UI.AddUIObject<UICustomButton>(MenuButtonsGroup.CachedGameObject, MenuButtonPrefab);
			button.Text = Locale.Instance.Get(sectionData.TitleLocalizationKey);
			button.UserData = sectionData;
			button.onClickAction = onMenuButtonClick;
			
			menuButtonsList.Add(button);
		}
		
		CloseButton.onClickAction = onCloseButtonClick;
		
		ReturnToMenuButton.Text = Locale.Instance.Get("UI/Help/ReturnToMenu");
		ReturnToMenuButton.onClickAction = onReturnToMenuButtonClick;
		
		IsInMenu = true;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
	}
	
	private void Start()
	{
		MenuButtonsGroup.Reposition();
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(HelpTexture);
	}

	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}
	
	private void onReturnToMenuButtonClick(UICustomButton button)
	{
		IsInMenu = true;
	}
	
	private void onMenuButtonClick(UICustomButton button)
	{
		HelpSectionData sectionData = (HelpSectionData)button.UserData;
		HeaderLabel.text = Locale.Instance.Get("UI/Help/Header") + " - " + Locale.Instance.Get(sectionData.TitleLocalizationKey);
		// Turns literal backslash-n pairs in the localized text into real line breaks.
		SectionDescriptionLabel.text = Locale.Instance.Get(sectionData.DescriptionLocalizationKey).Replace("\\n", "\n");
		IsInMenu = false;
		
		// The texture path is "/Help/" followed by the section's TextureName.
		UI.LoadDynamicTexture(HelpTexture, "/Help/" + sectionData.TextureName);
	}
	
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	/// <summary>
	/// Hands a pending OnClosed callback to UIWindowsManager once, then clears it.
	/// </summary>
	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		
		base.Close(animationType);
	}
}
