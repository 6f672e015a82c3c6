/*
 * Wraps the hot key window in a full-screen panel with a header and a close button. Awake sizes
 * the highlight sprite and its collider to the root's active size. It then loads the embedded
 * window's prefab from Resources by its type name and places it under the placeholder. Closing
 * asks the HUD and the in-game menu, when they exist, to refresh their hot key displays. A screen
 * resize repeats the sizing.
 */
using UnityEngine;

public class HotKeysWindowWrapper_PC : UIWindow
{
	public UISprite Header;

	public UISprite Hilight;

	public UILabel HeaderLabel;

	public UICustomButton CloseButton;

	public GameObject HotKeysWindowPlaceholder;

	private BoxCollider2D BoxCollision;

	private MenuHotKeysWindow embeddedWindowInstance;

	protected override void Awake()
	{
		base.Awake();
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		HeaderLabel.text = Locale.Instance.Get("UI/Controls");
		CloseButton.onClickAction = onCloseButtonClick;
		string text = "UI/Windows/" + typeof(MenuHotKeysWindow).ToString();
		GameObject original = Resources.Load<GameObject>(text);
		Transform cachedTransform = HotKeysWindowPlaceholder.transform;
		// The placeholder's position is saved and zeroed before the window is created. The
		// window's anchor is forced to run first, and only after that is the saved XY applied to
		// the window itself.
		Vector3 localPosition = cachedTransform.localPosition;
		cachedTransform.localPosition = Vector3.zero;
		embeddedWindowInstance = UI.AddUIObject<MenuHotKeysWindow>(HotKeysWindowPlaceholder, original);
		UIAnchor componentInChildren = embeddedWindowInstance.GetComponentInChildren<UIAnchor>();
		componentInChildren.ForceStart();
		embeddedWindowInstance.ResetHotKeysButton.GetLabel().color = Color.white;
		Useful.RepositionXY(embeddedWindowInstance.CachedTransform, localPosition.x, localPosition.y);
	}

	public override void Close(UIWindow.AnimationTypes animationType = UIWindow.AnimationTypes.FADE_AND_SCALE)
	{
		base.Close(animationType);
		if (HUD.Instance != null)
		{
			// Refreshes happen on every close path, so bindings changed in the embedded window
			// appear at once.
			HUD.Instance.RefreshHotKeys();
		}
		if (IngameMenuController.Instance != null)
		{
			IngameMenuController.Instance.RefreshHotKeys();
		}
	}

	protected override void onScreenResize()
	{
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
		Close();
	}
}
