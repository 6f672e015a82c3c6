/*
 * Hosts the PC settings window inside a full-screen frame. Awake loads the MenuSettingsWindow_PC
 * prefab by its type name, creates it under SettingsWindowPlaceholder, then adjusts its anchor,
 * version label, sliders and position. On close, if the embedded window reports that a restart is
 * needed, a message box and a save of global player data are set to run when the close animations
 * end.
 */
using UnityEngine;

public class MenuSettingsWindowWrapper_PC : UIWindow
{
	public UISprite Header;
	public UISprite Hilight;
	public UILabel HeaderLabel;
	public UICustomButton CloseButton;
	public GameObject SettingsWindowPlaceholder;
	
	private BoxCollider2D BoxCollision;
	private MenuSettingsWindow_PC embeddedWindowInstance;

	protected override void Awake()
	{
		base.Awake();
		
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		
		HeaderLabel.text = Locale.Instance.Get("UI/Settings/Header");
		CloseButton.onClickAction = onCloseButtonClick;
		
		// Resources path built from the type name, e.g. "UI/Windows/MenuSettingsWindow_PC".
		string prefabPath = "UI/Windows/" + typeof(MenuSettingsWindow_PC).ToString();
		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		
		Transform parentTransform = SettingsWindowPlaceholder.transform;
		Vector3 initialParentPosition = parentTransform.localPosition;
		
		// The placeholder's offset moves to the embedded window: it is zeroed here and reapplied
		// to the window at the end, e.g. a placeholder at x = 120 ends at 0 with the window at x =
		// 120.
		parentTransform.localPosition = Vector3.zero;
		
		embeddedWindowInstance = UI.AddUIObject<MenuSettingsWindow_PC>(SettingsWindowPlaceholder, prefab);
		
		UIAnchor parentAnchor = embeddedWindowInstance.GetComponentInChildren<UIAnchor>();
		
		parentAnchor.ForceStart();
		
		embeddedWindowInstance.BuildVersionLabel.Visible = false;
		
		// Each slider gets the negated original x as extra drag delta, e.g. -120 for a placeholder
		// at x = 120.
		embeddedWindowInstance.AmbientSoundsVolumeSlider.SetAdditionalDragDelta(-initialParentPosition.x);
		embeddedWindowInstance.MusicVolumeSlider.SetAdditionalDragDelta(-initialParentPosition.x);
		// The mouse sensitivity slider may be absent from the prefab, so it alone is checked for
		// null.
		if(embeddedWindowInstance.MouseSensitivitySlider != null)	
		embeddedWindowInstance.MouseSensitivitySlider.SetAdditionalDragDelta(-initialParentPosition.x);
		embeddedWindowInstance.VisibilityDistanceSlider.SetAdditionalDragDelta(-initialParentPosition.x);
		embeddedWindowInstance.GrassVisibilityDistanceSlider.SetAdditionalDragDelta(-initialParentPosition.x);
		
		Useful.RepositionXY(embeddedWindowInstance.CachedTransform, initialParentPosition.x, initialParentPosition.y, true);
	}
	
	protected override void onScreenResize()
	{
		// Resizing is skipped when Hilight is gone, and the base resize still runs.
		if (Hilight != null)
		{
			Hilight.width = UIRoot.Root.activeWidth;
			Hilight.height = UIRoot.Root.activeHeight;
			
			UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		}
		
		base.onScreenResize();
	}
	
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
	
	public override void Close(AnimationTypes animationType)
	{
		if (embeddedWindowInstance.IsRestartNeeded())
		{
			UIWindowsManager.OnAnimationsEnd = delegate()
			{
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"));
				GlobalPlayerData.S.SaveData();
			};
		}
		
		base.Close(animationType);
	}
}
